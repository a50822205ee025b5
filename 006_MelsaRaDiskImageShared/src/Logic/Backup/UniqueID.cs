using System;

namespace MelsaRa.DiskImage.Shared.Logic.Backup
{
    /// <summary>
    /// Identifier built from tab-separated parts; two instances are equal only when the whole
    /// joined string matches exactly.
    /// </summary>
    [Serializable]
    public class UniqueID
    {
        private const string StringMarker = "\t";
        public string[] SplittedID
        {
            get
            {
                if (string.IsNullOrEmpty(ID))
                {
                    return null;
                }
                else
                {
                    // A null or empty ID yields null rather than an empty array, so callers must
                    // null-check.
                    return ID.Split(StringMarker);
                }
            }
        }
        public string SkippedID
        {
            get
            {
                // Fewer than four parts means no middle part can be taken; an empty string is
                // returned instead of throwing.
                if (SplittedID == null || SplittedID.Length < 4)
                {
                    MelsaRa.Shared.Lib.Base.Logging.Internals.Log?.Debug($"UniqueID.SkippedID: Invalid split array (length={SplittedID?.Length ?? 0}, expected >= 4)");
                    return string.Empty;
                }
                // Skip the first and last entries; The first one is the drive time stamp, which changes (at least) two times during the first backup process, and the last one is the volume label that is subject to be changed
                return string.Join(StringMarker, new string[] { SplittedID[1], SplittedID[2], SplittedID[3] });
            }
        }
        public string ID { get; set; } = string.Empty;
        public UniqueID()
        {
        }
        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="uniqueID"></param>
        public UniqueID(UniqueID uniqueID)
        {
            ID = uniqueID.ID;
        }
        public UniqueID(string uniqueID)
        {
            ID = uniqueID;
        }
        /// <summary>
        /// Passing a null array gives an empty ID; a single null element joins as an empty part.
        /// </summary>
        public static UniqueID GetUniqueIdentifier(params string[] values)
        {
            return new UniqueID
            {
                ID = values != null ? string.Join(StringMarker, values) : string.Empty
            };
        }
        public override bool Equals(object? obj)
        {
            if (obj is UniqueID other)
            {
                return ID == other.ID;
            }
            return false;
        }
        /// <summary>
        /// Hash is taken from ID alone, matching Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(ID);
        }
    }
}
