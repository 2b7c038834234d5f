/*
 * Sends a filled-in contact form and reports the outcome as a SubmissionResult.
 */
using System.Threading.Tasks;

namespace Altevex.AltevexApplication.Abstractions
{
	public interface IContactFormSubmissionClient
	{
		Task<SubmissionResult> Submit(string name, string email, string subject, string message);
	}
}
