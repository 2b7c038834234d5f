namespace Altevex.SharedCore.Entities.KeyAssignment
{
    /// <summary>
    /// The firmware function code of an assignment, with an optional argument: a macro's id when
    /// stored, or its name when read back from the device.
    /// </summary>
    public class AssignmentFunction
    {
        public AssignmentFunction(int functionCode, string additionalFunctionArgument = null)
        {
            FunctionCode = functionCode;
            AdditionalFunctionArgument = additionalFunctionArgument;
        }

        /// <summary>
        /// The top byte is the function type, e.g. 6 a shortcut, 7 a macro, 11 a software
        /// function, 12 a keyboard key.
        /// </summary>
        public int FunctionCode { get; }

        public string AdditionalFunctionArgument { get; }
    }
}
