/*
 * Declares StaticMicrophoneInformation, a class with no members or behaviour.
 */
namespace Altevex.AltevexApplication.DeviceMetadata.Models;

public class StaticMicrophoneInformation
{
}
