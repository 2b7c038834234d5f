/*
 * Markup-extension-shaped contract: a settable Name, a read-only EffectiveStringName, and
 * ProvideValue.
 */
using System;

namespace Altevex.WPF.WpfApplication.Localization
{
    public interface ILocalizedExtension
    {
        string Name { get; set; }

        string EffectiveStringName { get; }

        object ProvideValue(IServiceProvider serviceProvider);
    }
}
