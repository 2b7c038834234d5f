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
    Answer = 2,

    /// <summary>
    /// Names the clients and servers use for the same three commands. The number is what goes
    /// over the wire, so a Read sent by one side arrives as Get on the other: Get and Read are
    /// GetRequest, Set, Write and ChangeLightConfiguration are SetRequest, Response is Answer.
    /// </summary>
    Get = GetRequest,
    Read = GetRequest,
    Set = SetRequest,
    Write = SetRequest,
    ChangeLightConfiguration = SetRequest,
    Response = Answer
}
