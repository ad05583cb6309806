using System;
using System.Reflection;
using System.Reflection.Emit;

namespace SyreLio.Tests.Tools
{
    /// <summary>
    /// Mono has no PresentationFramework or PresentationCore. Tool and settings models only name
    /// System.Windows.Window and WindowState, property items (017) Data.IValueConverter, and
    /// EtherCAT slave slots (035) PresentationCore's DragDropEffects, and the motion commands (078)
    /// Input.Keyboard.Modifiers (no key held), so those in in-memory
    /// assemblies let them load. They are registered when the test assembly loads, before any test
    /// method names a model type.
    /// </summary>
    static class WpfTypesUnderMono
    {
        static Assembly _framework;
        static Assembly _core;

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
            var converter = module.DefineType("System.Windows.Data.IValueConverter", TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract);
            foreach (var name in new[] { "Convert", "ConvertBack" })
                converter.DefineMethod(name, MethodAttributes.Public | MethodAttributes.Abstract | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.NewSlot,
                    typeof(object), new[] { typeof(object), typeof(Type), typeof(object), typeof(System.Globalization.CultureInfo) });
            converter.CreateType();
            _framework = builder;
            var core = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationCore"), AssemblyBuilderAccess.Run);
            var coreModule = core.DefineDynamicModule("PresentationCore");
            var effects = coreModule.DefineEnum("System.Windows.DragDropEffects", TypeAttributes.Public, typeof(int));
            effects.DefineLiteral("None", 0); effects.DefineLiteral("Copy", 1); effects.DefineLiteral("Move", 2); effects.DefineLiteral("Link", 4);
            effects.CreateType();
            var keyboard = coreModule.DefineType("System.Windows.Input.Keyboard", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
            var modifierKeys = typeof(System.Windows.Input.ModifierKeys);
            var getModifiers = keyboard.DefineMethod("get_Modifiers", MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.SpecialName, modifierKeys, Type.EmptyTypes);
            var il = getModifiers.GetILGenerator();
            il.Emit(OpCodes.Ldc_I4_0);
            il.Emit(OpCodes.Ret);
            keyboard.DefineProperty("Modifiers", PropertyAttributes.None, modifierKeys, null).SetGetMethod(getModifiers);
            keyboard.CreateType();
            _core = core;
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
                e.Name.StartsWith("PresentationFramework,") ? _framework : e.Name.StartsWith("PresentationCore,") ? _core : null;
        }
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    sealed class ModuleInitializerAttribute : Attribute { }
}
