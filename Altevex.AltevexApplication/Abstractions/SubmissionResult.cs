/*
 * Immutable outcome of a submission: a success flag and a message, both fixed by the constructor.
 */
namespace Altevex.AltevexApplication.Abstractions;

public class SubmissionResult
{
    public SubmissionResult(bool isSuccess, string message)
    {
        Success = isSuccess;
        Message = message;
    }

    public bool Success { get; }
    public string Message { get; }
}
