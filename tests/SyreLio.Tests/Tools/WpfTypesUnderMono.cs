using System;
using System.Reflection;
using System.Reflection.Emit;

namespace SyreLio.Tests.Tools
{
    /// <summary>
    /// Mono has no PresentationFramework. Tool models only name System.Windows.Window in a
    /// property, so an empty Window type in an in-memory assembly lets them load.
    /// </summary>
    static class WpfTypesUnderMono
    {
        static Assembly _framework;

        public static void Register()
        {
            if (Type.GetType("Mono.Runtime") == null || _framework != null) return;
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
            builder.DefineDynamicModule("PresentationFramework").DefineType("System.Windows.Window", TypeAttributes.Public).CreateType();
            _framework = builder;
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) => e.Name.StartsWith("PresentationFramework,") ? _framework : null;
        }
    }
}
