// Stand-in for Prism 8's Prism.Ioc (package not served here): only the members the WPF program calls.
using System;
using System.Windows;

namespace Prism.Ioc
{
    /// <summary>Resolves services.</summary>
    public interface IContainerProvider
    {
        object Resolve(Type type);
    }

    /// <summary>Takes registrations.</summary>
    public interface IContainerRegistry
    {
        /// <summary>A new <paramref name="to"/> on every resolution of <paramref name="from"/>.</summary>
        IContainerRegistry Register(Type from, Type to);

        /// <summary>One <paramref name="to"/> for every resolution of <paramref name="from"/>.</summary>
        IContainerRegistry RegisterSingleton(Type from, Type to);

        /// <summary><paramref name="instance"/> for every resolution of <paramref name="type"/>.</summary>
        IContainerRegistry RegisterInstance(Type type, object instance);
    }

    /// <summary>A container that takes registrations and resolves.</summary>
    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
    }

    /// <summary>The view types registered for navigation, by name.</summary>
    internal interface INavigationTargets
    {
        void AddNavigationTarget(string name, Type viewType);

        /// <summary>The view type registered under <paramref name="name"/>, or null.</summary>
        Type FindNavigationTarget(string name);
    }

    public static class ContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));
    }

    public static class ContainerRegistryExtensions
    {
        /// <summary>
        /// Makes <typeparamref name="TView"/> a navigation target under <paramref name="name"/>
        /// (default: the view's type name), made anew from the container when navigated to.
        /// </summary>
        public static void RegisterForNavigation<TView>(this IContainerRegistry containerRegistry, string name = null)
        {
            if (!(containerRegistry is INavigationTargets navigationTargets))
                throw new NotSupportedException($"{containerRegistry.GetType()} keeps no navigation targets.");

            containerRegistry.Register(typeof(TView), typeof(TView));
            navigationTargets.AddNavigationTarget(string.IsNullOrEmpty(name) ? typeof(TView).Name : name, typeof(TView));
        }

        /// <summary>Registers a dialog view and its view model, both made anew on each resolution.</summary>
        public static void RegisterDialog<TView, TViewModel>(this IContainerRegistry containerRegistry)
        {
            containerRegistry.Register(typeof(TView), typeof(TView));
            containerRegistry.Register(typeof(TViewModel), typeof(TViewModel));
        }

        /// <summary>Registers the window that hosts dialogs, made anew on each resolution.</summary>
        public static void RegisterDialogWindow<TWindow>(this IContainerRegistry containerRegistry) where TWindow : Window =>
            containerRegistry.Register(typeof(TWindow), typeof(TWindow));
    }
}
