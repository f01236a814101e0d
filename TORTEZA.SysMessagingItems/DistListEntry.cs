using System;
using System.Runtime.CompilerServices;

namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// represents a info of a distribution list in TORTEZA DistributionList.xml file
    /// </summary>
    [Serializable]
    public class DistListEntry
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DistListEntry()
        {
            // All five fields start null, so callers must handle a missing name, address,
            // identifier, type or flags.
            Name = null;
            EmailID = null;
            EntryID = null;
            Type = null;
            flags = null;
        }
        public String Name;
        public String flags;
        public String Type;
        public String EmailID;
        public String EntryID;
    }
}
