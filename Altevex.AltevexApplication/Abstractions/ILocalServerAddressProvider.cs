/*
 * Supplies the local server address as a string, with a separate call to refresh it.
 */
using System.Threading.Tasks;

namespace Altevex.AltevexApplication.Abstractions;

public interface ILocalServerAddressProvider
{
    Task<string> GetServerAddress();
    Task RefreshServerAddress();
}
