using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.SharedCore.Entities
{
    public class SoftwareFunction : ISoftwareFunction, IKeyAssignment
    {
        /// <summary>
        /// Group byte placed in the top byte of Code.
        /// </summary>
        private const byte GroupId = 11;

        public SoftwareFunction(SoftwareFunctionType softwareFunctionType, string functionName, string additionalInfo = null)
        {
            FunctionName = functionName;
            SoftwareFunctionType = softwareFunctionType;
            if (additionalInfo == null)
            {
                // The result is discarded, so a missing argument for a type that needs one is not
                // rejected here.
                IsAdditionalArgumentNeeded(softwareFunctionType);
            }
            AdditionalInfo = additionalInfo;
        }

        /// <summary>
        /// A function listed in a group of its own, with its own icon and the device families it
        /// can be assigned on (e.g. the headset wheel functions).
        /// </summary>
        public SoftwareFunction(SoftwareFunctionType softwareFunctionType, string functionName, string groupName, int iconCode, DeviceFamily supportedDevices)
            : this(softwareFunctionType, functionName)
        {
            _groupName = groupName;
            _iconCode = iconCode;
            _supportedDevices = supportedDevices;
        }

        /// <summary>
        /// The same, with the argument the function needs (e.g. the program to open).
        /// </summary>
        public SoftwareFunction(SoftwareFunctionType softwareFunctionType, string functionName, string groupName, int iconCode, DeviceFamily supportedDevices, string additionalInfo)
            : this(softwareFunctionType, functionName, groupName, iconCode, supportedDevices)
        {
            AdditionalInfo = additionalInfo;
        }

        private readonly string _groupName;
        private readonly int _iconCode;
        private readonly DeviceFamily? _supportedDevices;

        public string AdditionalInfo { get; set; }

        public uint Code
        {
            get
            {
                // The function type goes in the byte below the group, where the background process
                // reads it back, e.g. BassBoostLevel (130) gives 0x0B820000.
                return System.Convert.ToUInt32(KeyAssignmentHelper.CreateKeyCodeSequence(GroupId, System.Convert.ToByte(SoftwareFunctionType)));
            }
        }

        /// <summary>
        /// The same bits as Code, as the int that IKeyAssignment callers read.
        /// </summary>
        int IKeyAssignment.Code => unchecked((int)Code);

        public string GroupName
        {
            get
            {
                return _groupName ?? FunctionName;
            }
        }

        public string FunctionName { get; }
        public string Label => FunctionName;
        public int IconCode => _iconCode;
        public SoftwareFunctionType SoftwareFunctionType { get; }
        public KeyAssignmentType Type => KeyAssignmentType.SoftwareDriven;
        public DeviceFamily SupportedDevices => _supportedDevices ?? DeviceFamily.Mouse | DeviceFamily.Keyboard | DeviceFamily.Headset | DeviceFamily.Mousepad;

        /// <summary>
        /// Only these four types carry a path, address or launch target in AdditionalInfo.
        /// </summary>
        public bool IsAdditionalArgumentNeeded(SoftwareFunctionType type)
        {
            return type == SoftwareFunctionType.OpenDocument
                   || type == SoftwareFunctionType.OpenFolder
                   || type == SoftwareFunctionType.OpenWebsite
                   || type == SoftwareFunctionType.Quicklaunch;
        }
    }
}
