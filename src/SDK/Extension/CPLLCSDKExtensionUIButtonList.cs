using SOLNOTEC.SDK.Device;

namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// A list of buttons shown for a device.
    /// </summary>
    public class CPLLCSDKExtensionUIButtonList
    {
        public CPLLCSDKExtensionUIButtonList(ICPLLCOwner owner, int coverType, int id, string item, int number)
        {
            Owner = owner;
            this.coverType = coverType;
            Id = id;
            Item = item;
            Number = number;
        }

        public ICPLLCOwner Owner { get; }

        public int coverType { get; }

        public int Id { get; }

        public string Item { get; }

        public int Number { get; }
    }

    /// <summary>
    /// A button list with one active entry at a time.
    /// </summary>
    public class CPLLCSDKExtensionUIListInterlock : CPLLCSDKExtensionUIButtonList
    {
        public CPLLCSDKExtensionUIListInterlock(ICPLLCOwner owner, int coverType, int id, string item, int number) : base(owner, coverType, id, item, number)
        {
        }

        /// <summary>
        /// The active entry, null when none.
        /// </summary>
        public string Current { get; private set; }

        public void setMode(string mode)
        {
            Current = mode;
        }
    }
}
