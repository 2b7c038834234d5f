// Stand-in for the DryIoc package (not served here): only the members Altevex calls, handing on to Microsoft.Extensions.DependencyInjection.
using System;
using System.Reflection;

namespace DryIoc
{
    /// <summary>Reflection helpers the composition roots use.</summary>
    public static class ReflectionTools
    {
        /// <summary>The generic type definition of a generic type (itself for a definition), otherwise null.</summary>
        public static Type GetGenericDefinitionOrNull(this Type type) =>
            type != null && type.IsGenericType ? type.GetGenericTypeDefinition() : null;

        /// <summary>The assembly the type is declared in.</summary>
        public static Assembly GetAssembly(this Type type) => type.Assembly;
    }
}
