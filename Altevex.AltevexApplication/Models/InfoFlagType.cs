/*
 * Severity of an info flag, where Info is the default zero value.
 */
namespace Altevex.AltevexApplication.Models
{
	public enum InfoFlagType
	{
		Info,
		Error,
		Warning
	}
}
