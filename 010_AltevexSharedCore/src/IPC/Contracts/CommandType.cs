namespace Altevex.SharedCore.IPC.Contracts;

/// <summary>
/// Represents the type of command being issued or processed.
/// </summary>
public enum CommandType
{
    /// <summary>
    /// Used to retrieve data from the system without modification.
    /// </summary>
    GetRequest = 0,

    /// <summary>
    /// Used to modify or set a value in the system.
    /// </summary>
    SetRequest = 1,

    /// <summary>
    /// A response message to the issuer of a command or question.
    /// </summary>
    Answer = 2
}
