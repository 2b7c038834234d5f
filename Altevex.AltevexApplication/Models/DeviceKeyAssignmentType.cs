/*
 * Key assignment type that opens a document, a website or a file.
 */
namespace Altevex.AltevexApplication.Models
{
	public enum DeviceKeyAssignmentType
	{
		AssignmentOpenDocument,
		AssignmentOpenWebsite,
		AssignmentOpenFile
	}
}
