using System.Threading.Tasks;

namespace Altevex.WPF.Abstractions
{
    /// <summary>
    /// A view model that does its first load once its view has been loaded.
    /// </summary>
    public interface IOnLoadedAware
    {
        Task OnViewLoaded();
    }
}
