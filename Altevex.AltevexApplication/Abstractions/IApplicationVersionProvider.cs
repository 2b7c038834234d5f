/*
 * Returns the application version as plain text, behind an interface.
 */
namespace Altevex.AltevexApplication.Abstractions
{
	public interface IApplicationVersionProvider
	{
		string GetApplicationVersion();
	}
}
