/*
 * Puts the application restart request behind a single-method interface.
 */
namespace Altevex.AltevexApplication.Abstractions
{
	public interface IAltevexAppLifetime
	{
		void Restart();
	}
}
