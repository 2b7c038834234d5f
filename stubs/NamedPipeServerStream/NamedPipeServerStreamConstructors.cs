// Stand-in for the NamedPipeServerStream.NetFrameworkVersion package (not served here): the constructor with a PipeSecurity, handing on to NamedPipeServerStreamAcl.Create.
namespace System.IO.Pipes
{
    /// <summary>Creates named pipe servers with an access control list.</summary>
    public static class NamedPipeServerStreamConstructors
    {
        /// <summary>
        /// A named pipe server whose access is limited by <paramref name="pipeSecurity"/>.
        /// Access control lists exist on Windows only: elsewhere this throws
        /// <see cref="PlatformNotSupportedException"/>.
        /// </summary>
        public static NamedPipeServerStream New(
            string pipeName,
            PipeDirection direction,
            int maxNumberOfServerInstances,
            PipeTransmissionMode transmissionMode,
            PipeOptions options,
            int inBufferSize,
            int outBufferSize,
            PipeSecurity pipeSecurity) =>
            NamedPipeServerStreamAcl.Create(pipeName, direction, maxNumberOfServerInstances, transmissionMode, options,
                inBufferSize, outBufferSize, pipeSecurity);
    }
}
