/*
 * Stores one SoftwareFunction for each device PID and button number; reads are nullable, and
 * removal reports as a bool whether it happened.
 */
using System.Threading.Tasks;
using Altevex.SharedCore.Entities;

namespace Altevex.AltevexApplication.Abstractions
{
	public interface ISoftwareFunctionStorageProvider
	{
		Task<SoftwareFunction?> GetSoftwareFunction(int pid, int buttonNr);
		Task StoreSoftwareFunction(int pid, int buttonNr, SoftwareFunction softwareFunction);
		Task<bool> TryRemoveSoftwareFunction(int pid, int buttonNr);
	}
}
