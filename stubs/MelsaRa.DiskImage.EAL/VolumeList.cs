// Stand-in for the imaging engine: a list of volumes.
namespace MelsaRa.DiskImage.EAL.Lib;

public class VolumeList : List<Volume>
{
    public void AddVolume(Volume volume) => Add(volume);
}
