using System;
using System.Reflection;
using System.Reflection.Emit;

namespace SyreLio.Tests.Tools
{
    /// <summary>
    /// Mono has no PresentationFramework or PresentationCore. Tool and settings models only name
    /// System.Windows.Window and WindowState, property items (017) Data.IValueConverter, the table
    /// editor view models (088) the assembly attribute ThemeInfo, and EtherCAT slave slots (035)
    /// PresentationCore's DragDropEffects, the motion commands (078) Input.Keyboard.Modifiers (no
    /// key held), and the recorder model (069) Media.SolidColorBrush of Colors.White and
    /// Input.CommandManager.InvalidateRequerySuggested, so those in in-memory assemblies let them
    /// load. They are registered when the test assembly loads, before any test method names a
    /// model type.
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
            var location = module.DefineEnum("System.Windows.ResourceDictionaryLocation", TypeAttributes.Public, typeof(int));
            location.DefineLiteral("None", 0); location.DefineLiteral("SourceAssembly", 1); location.DefineLiteral("ExternalAssembly", 2);
            var locationType = location.CreateType();
            var themeInfo = module.DefineType("System.Windows.ThemeInfoAttribute", TypeAttributes.Public | TypeAttributes.Sealed, typeof(Attribute));
            var il = themeInfo.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { locationType, locationType }).GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, typeof(Attribute).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null));
            il.Emit(OpCodes.Ret);
            themeInfo.CreateType();
            _framework = builder;
            var core = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationCore"), AssemblyBuilderAccess.Run);
            var coreModule = core.DefineDynamicModule("PresentationCore");
            var effects = coreModule.DefineEnum("System.Windows.DragDropEffects", TypeAttributes.Public, typeof(int));
            effects.DefineLiteral("None", 0); effects.DefineLiteral("Copy", 1); effects.DefineLiteral("Move", 2); effects.DefineLiteral("Link", 4);
            effects.CreateType();
            var keyboard = coreModule.DefineType("System.Windows.Input.Keyboard", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
            var modifierKeys = typeof(System.Windows.Input.ModifierKeys);
            var getModifiers = keyboard.DefineMethod("get_Modifiers", MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.SpecialName, modifierKeys, Type.EmptyTypes);
            il = getModifiers.GetILGenerator();
            il.Emit(OpCodes.Ldc_I4_0);
            il.Emit(OpCodes.Ret);
            keyboard.DefineProperty("Modifiers", PropertyAttributes.None, modifierKeys, null).SetGetMethod(getModifiers);
            keyboard.CreateType();
            // The recorder's charts (069) start with a white plot area, and its tool model asks
            // WPF to look again at which commands can run when a recording starts or stops.
            var color = coreModule.DefineType("System.Windows.Media.Color", TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.SequentialLayout, typeof(ValueType));
            color.DefineField("_argb", typeof(int), FieldAttributes.Private);
            var colorType = color.CreateType();
            var colors = coreModule.DefineType("System.Windows.Media.Colors", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
            var getWhite = colors.DefineMethod("get_White", MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.SpecialName, colorType, Type.EmptyTypes);
            il = getWhite.GetILGenerator();
            il.DeclareLocal(colorType);
            il.Emit(OpCodes.Ldloc_0);
            il.Emit(OpCodes.Ret);
            colors.DefineProperty("White", PropertyAttributes.None, colorType, null).SetGetMethod(getWhite);
            colors.CreateType();
            var brush = coreModule.DefineType("System.Windows.Media.SolidColorBrush", TypeAttributes.Public);
            il = brush.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { colorType }).GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, typeof(object).GetConstructor(Type.EmptyTypes));
            il.Emit(OpCodes.Ret);
            brush.CreateType();
            var commands = coreModule.DefineType("System.Windows.Input.CommandManager", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
            commands.DefineMethod("InvalidateRequerySuggested", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes).GetILGenerator().Emit(OpCodes.Ret);
            commands.CreateType();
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
