// Stand-in for the imaging engine: pairs of target and source for restore and clone.
using System.Collections;

namespace MelsaRa.DiskImage.EAL.Lib;

public class TargetSourceLinkageList : IEnumerable<(object Target, object Source)>
{
    private readonly List<(object Target, object Source)> links = [];

    public int Count => links.Count;

    public void Add(Drive target, ImageDrive source) => links.Add((target, source));

    public void Add(Volume target, ImageVolume source) => links.Add((target, source));

    public void Add(Region target, ImageRegion source) => links.Add((target, source));

    public void Add(Drive target, Drive source) => links.Add((target, source));

    public void Add(Volume target, Volume source) => links.Add((target, source));

    public void Add(Region target, Region source) => links.Add((target, source));

    public IEnumerator<(object Target, object Source)> GetEnumerator() => links.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
