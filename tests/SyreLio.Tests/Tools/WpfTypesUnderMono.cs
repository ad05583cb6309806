using System;
using System.Reflection;
using System.Reflection.Emit;

namespace SyreLio.Tests.Tools
{
    /// <summary>
    /// Mono has no PresentationFramework. Tool and settings models only name System.Windows.Window
    /// and WindowState, so those two in an in-memory assembly let them load. They are registered
    /// when the test assembly loads, before any test method names a model type.
    /// </summary>
    static class WpfTypesUnderMono
    {
        static Assembly _framework;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            if (Type.GetType("Mono.Runtime") == null || _framework != null) return;
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
            var module = builder.DefineDynamicModule("PresentationFramework");
            module.DefineType("System.Windows.Window", TypeAttributes.Public).CreateType();
            var state = module.DefineEnum("System.Windows.WindowState", TypeAttributes.Public, typeof(int));
            state.DefineLiteral("Normal", 0); state.DefineLiteral("Minimized", 1); state.DefineLiteral("Maximized", 2);
            state.CreateType();
            _framework = builder;
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) => e.Name.StartsWith("PresentationFramework,") ? _framework : null;
        }
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    sealed class ModuleInitializerAttribute : Attribute { }
}
