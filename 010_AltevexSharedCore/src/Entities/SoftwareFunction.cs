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

        public string AdditionalInfo { get; set; }

        public uint Code
        {
            get
            {
                // Code uses Type, always SoftwareDriven, so every instance yields the same code
                // regardless of SoftwareFunctionType.
                return System.Convert.ToUInt32(KeyAssignmentHelper.CreateKeyCodeSequence(GroupId, System.Convert.ToByte(Type)));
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
                return FunctionName;
            }
        }

        public string FunctionName { get; }
        public string Label => FunctionName;
        public int IconCode => 0;
        public SoftwareFunctionType SoftwareFunctionType { get; }
        public KeyAssignmentType Type => KeyAssignmentType.SoftwareDriven;
        public DeviceFamily SupportedDevices => DeviceFamily.Mouse | DeviceFamily.Keyboard | DeviceFamily.Headset | DeviceFamily.Mousepad;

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
