namespace Altevex.SharedCore.Entities.KeyAssignment
{
    /// <summary>
    /// The function assigned to one button on one layer.
    /// </summary>
    public class FunctionAssignment
    {
        public FunctionAssignment(int buttonId, ButtonLayers layer, AssignmentFunction function)
        {
            ButtonId = buttonId;
            Layer = (int)layer;
            Function = function;
        }

        public int ButtonId { get; }

        /// <summary>
        /// The ButtonLayers value as a number.
        /// </summary>
        public int Layer { get; }

        public AssignmentFunction Function { get; }
    }
}
