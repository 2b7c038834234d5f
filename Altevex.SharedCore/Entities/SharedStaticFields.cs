/*
 * Shared constants; the encoder wheel step size is 0.05.
 */
namespace Altevex.SharedCore.Entities
{
    public static class SharedStaticFields
    {
        public const double EncoderWheelStepSize = 0.05;
    }
}
