using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

namespace SyreLio.Tests.Tools
{
    /// <summary>
    /// Mono has no PresentationFramework or PresentationCore. Tool and settings models only name
    /// System.Windows.Window and WindowState, property items (017) Data.IValueConverter, the table
    /// editor view models (088) the assembly attribute ThemeInfo, and EtherCAT slave slots (035)
    /// PresentationCore's DragDropEffects, the upload and download dialogs (085) its Visibility, the motion commands (078) Input.Keyboard.Modifiers (no
    /// key held), the recording tab (074) Controls.SelectionChangedEventArgs, the Modbus grid
    /// model (088) Controls.DataGrid (its rows keep their grid), and the recorder
    /// model (069) Media.SolidColorBrush of Colors.White and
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
            // The configurator's tool model (044) keeps its page's content as a FrameworkElement.
            var element = module.DefineType("System.Windows.FrameworkElement", TypeAttributes.Public);
            element.DefineDefaultConstructor(MethodAttributes.Public);
            // A floating tool window (the cam editor's recorder closes its own when hidden) is never opened.
            var window = module.DefineType("System.Windows.Window", TypeAttributes.Public, element.CreateType());
            window.DefineDefaultConstructor(MethodAttributes.Public);
            window.DefineMethod("Close", MethodAttributes.Public, typeof(void), Type.EmptyTypes).GetILGenerator().Emit(OpCodes.Ret);
            // The controller's switch to OP mode (091) waits behind a modal window; the run stops where that window is made.
            var showDialog = window.DefineMethod("ShowDialog", MethodAttributes.Public, typeof(bool?), Type.EmptyTypes).GetILGenerator();
            showDialog.DeclareLocal(typeof(bool?));
            showDialog.Emit(OpCodes.Ldloc_0);
            showDialog.Emit(OpCodes.Ret);
            window.CreateType();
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
            // The status viewer's tool model (059) keeps its grid's columns as DataGridColumns.
            module.DefineType("System.Windows.Controls.DataGridColumn", TypeAttributes.Public | TypeAttributes.Abstract).CreateType();
            // The Modbus tool's grid model (088) takes the grid's rows, tree nodes (022) that keep
            // their grid, a DataGrid.
            module.DefineType("System.Windows.Controls.DataGrid", TypeAttributes.Public, element.CreateType()).CreateType();
            // The recording tab (074) keeps a command of the resolution list's selection changes.
            module.DefineType("System.Windows.Controls.SelectionChangedEventArgs", TypeAttributes.Public, typeof(EventArgs)).CreateType();
            // The IEC 61131 commands (051) keep a multi-value converter for their parameters.
            var multiConverter = module.DefineType("System.Windows.Data.IMultiValueConverter", TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract);
            multiConverter.DefineMethod("Convert", MethodAttributes.Public | MethodAttributes.Abstract | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.NewSlot,
                typeof(object), new[] { typeof(object[]), typeof(Type), typeof(object), typeof(System.Globalization.CultureInfo) });
            multiConverter.DefineMethod("ConvertBack", MethodAttributes.Public | MethodAttributes.Abstract | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.NewSlot,
                typeof(object[]), new[] { typeof(object), typeof(Type[]), typeof(object), typeof(System.Globalization.CultureInfo) });
            multiConverter.CreateType();
            // The experiments' settings (040) and threads (008) keep their targets in the collections' default views.
            var viewSource = module.DefineType("System.Windows.Data.CollectionViewSource", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
            il = viewSource.DefineMethod("GetDefaultView", MethodAttributes.Public | MethodAttributes.Static, typeof(System.ComponentModel.ICollectionView), new[] { typeof(object) }).GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, typeof(CollectionView).GetMethod("DefaultOf"));
            il.Emit(OpCodes.Ret);
            viewSource.CreateType();
            _framework = builder;
            var core = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationCore"), AssemblyBuilderAccess.Run);
            var coreModule = core.DefineDynamicModule("PresentationCore");
            var effects = coreModule.DefineEnum("System.Windows.DragDropEffects", TypeAttributes.Public, typeof(int));
            effects.DefineLiteral("None", 0); effects.DefineLiteral("Copy", 1); effects.DefineLiteral("Move", 2); effects.DefineLiteral("Link", 4);
            effects.CreateType();
            // The upload and download dialogs' view models (085) keep their window's visibility.
            var visibility = coreModule.DefineEnum("System.Windows.Visibility", TypeAttributes.Public, typeof(byte));
            visibility.DefineLiteral("Visible", (byte)0); visibility.DefineLiteral("Hidden", (byte)1); visibility.DefineLiteral("Collapsed", (byte)2);
            visibility.CreateType();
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
            var argb = color.DefineField("_argb", typeof(int), FieldAttributes.Private);
            // The event logger's colours (045) are made from red, green and blue, and kept as their "#AARRGGBB" text.
            var fromRgb = color.DefineMethod("FromRgb", MethodAttributes.Public | MethodAttributes.Static, color, new[] { typeof(byte), typeof(byte), typeof(byte) });
            il = fromRgb.GetILGenerator();
            il.DeclareLocal(color);
            il.Emit(OpCodes.Ldloca_S, (byte)0);
            il.Emit(OpCodes.Ldc_I4, unchecked((int)0xFF000000));
            il.Emit(OpCodes.Ldarg_0); il.Emit(OpCodes.Ldc_I4_S, (byte)16); il.Emit(OpCodes.Shl); il.Emit(OpCodes.Or);
            il.Emit(OpCodes.Ldarg_1); il.Emit(OpCodes.Ldc_I4_8); il.Emit(OpCodes.Shl); il.Emit(OpCodes.Or);
            il.Emit(OpCodes.Ldarg_2); il.Emit(OpCodes.Or);
            il.Emit(OpCodes.Stfld, argb);
            il.Emit(OpCodes.Ldloc_0);
            il.Emit(OpCodes.Ret);
            var toText = color.DefineMethod("ToString", MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.HideBySig, typeof(string), Type.EmptyTypes);
            il = toText.GetILGenerator();
            il.Emit(OpCodes.Ldstr, "#");
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldflda, argb);
            il.Emit(OpCodes.Ldstr, "X8");
            il.Emit(OpCodes.Call, typeof(int).GetMethod("ToString", new[] { typeof(string) }));
            il.Emit(OpCodes.Call, typeof(string).GetMethod("Concat", new[] { typeof(string), typeof(string) }));
            il.Emit(OpCodes.Ret);
            var colorType = color.CreateType();
            var colors = coreModule.DefineType("System.Windows.Media.Colors", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
            // The tuner's plants (080, Tuner.A) are drawn in colours of their own.
            foreach (var name in new[] { "White", "Blue", "Red", "Green", "DarkOrange", "Purple", "Teal", "Brown", "Magenta" })
            {
                var getColor = colors.DefineMethod("get_" + name, MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.SpecialName, colorType, Type.EmptyTypes);
                il = getColor.GetILGenerator();
                il.DeclareLocal(colorType);
                il.Emit(OpCodes.Ldloc_0);
                il.Emit(OpCodes.Ret);
                colors.DefineProperty(name, PropertyAttributes.None, colorType, null).SetGetMethod(getColor);
            }
            colors.CreateType();
            // The tuner's sensor calibration tree (080) draws its items with Brushes.Blue, Purple and Green.
            var baseBrush = coreModule.DefineType("System.Windows.Media.Brush", TypeAttributes.Public | TypeAttributes.Abstract);
            baseBrush.DefineDefaultConstructor(MethodAttributes.Family);
            var baseBrushType = baseBrush.CreateType();
            var brush = coreModule.DefineType("System.Windows.Media.SolidColorBrush", TypeAttributes.Public, baseBrushType);
            il = brush.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { colorType }).GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, baseBrushType.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null));
            il.Emit(OpCodes.Ret);
            var brushType = brush.CreateType();
            var brushes = coreModule.DefineType("System.Windows.Media.Brushes", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
            foreach (var name in new[] { "Blue", "Purple", "Green" })
            {
                var get = brushes.DefineMethod("get_" + name, MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.SpecialName, brushType, Type.EmptyTypes);
                il = get.GetILGenerator();
                il.DeclareLocal(colorType);
                il.Emit(OpCodes.Ldloc_0);
                il.Emit(OpCodes.Newobj, brushType.GetConstructor(new[] { colorType }));
                il.Emit(OpCodes.Ret);
                brushes.DefineProperty(name, PropertyAttributes.None, brushType, null).SetGetMethod(get);
            }
            brushes.CreateType();
            // A tree (021) hands its key presses on as KeyEventArgs (the trees the activities show, 039, 051).
            coreModule.DefineType("System.Windows.Input.KeyEventArgs", TypeAttributes.Public, typeof(EventArgs)).CreateType();
            var commands = coreModule.DefineType("System.Windows.Input.CommandManager", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
            commands.DefineMethod("InvalidateRequerySuggested", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes).GetILGenerator().Emit(OpCodes.Ret);
            commands.CreateType();
            _core = core;
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
                e.Name.StartsWith("PresentationFramework,") ? _framework : e.Name.StartsWith("PresentationCore,") ? _core : null;
        }
    }
}

namespace SyreLio.Tests.Tools
{
    /// <summary>
    /// The default view that the in-memory CollectionViewSource hands out: the collection's items
    /// that its filter passes (the recorder's trigger dialog, 071, filters its signals), in the
    /// order of its sort descriptions (property paths), and no current item or groups.
    /// </summary>
    public class CollectionView : System.ComponentModel.ICollectionView
    {
        static readonly ConditionalWeakTable<object, CollectionView> Views = new ConditionalWeakTable<object, CollectionView>();
        readonly IEnumerable _source;
        readonly SortDescriptionCollection _sorts = new SortDescriptionCollection();
        Predicate<object> _filter;

        CollectionView(IEnumerable source) { _source = source; }

        public static System.ComponentModel.ICollectionView DefaultOf(object source)
        {
            return source == null ? null : Views.GetValue(source, s => new CollectionView((IEnumerable)s));
        }

        public IEnumerator GetEnumerator()
        {
            IEnumerable<object> items = _source.Cast<object>().Where(item => _filter == null || _filter(item));
            foreach (var sort in _sorts)
            {
                var path = sort.PropertyName;
                Func<object, object> key = item => path.Split('.').Aggregate(item, (o, name) => o == null ? null : o.GetType().GetProperty(name).GetValue(o));
                var ordered = items as IOrderedEnumerable<object>;
                items = sort.Direction == ListSortDirection.Ascending
                    ? (ordered != null ? ordered.ThenBy(key) : items.OrderBy(key))
                    : (ordered != null ? ordered.ThenByDescending(key) : items.OrderByDescending(key));
            }
            return items.ToList().GetEnumerator();
        }

        public SortDescriptionCollection SortDescriptions { get { return _sorts; } }
        public IEnumerable SourceCollection { get { return _source; } }
        public bool IsEmpty { get { return !this.Cast<object>().Any(); } }
        public bool Contains(object item) { return _source.Cast<object>().Contains(item); }
        public void Refresh() { }
        public IDisposable DeferRefresh() { return new System.IO.MemoryStream(); }
        public bool CanFilter { get { return true; } }
        public bool CanGroup { get { return false; } }
        public bool CanSort { get { return true; } }
        public CultureInfo Culture { get; set; }
        public object CurrentItem { get { return null; } }
        public int CurrentPosition { get { return -1; } }
        public Predicate<object> Filter { get { return _filter; } set { _filter = value; } }
        public ObservableCollection<GroupDescription> GroupDescriptions { get { return null; } }
        public ReadOnlyObservableCollection<object> Groups { get { return null; } }
        public bool IsCurrentAfterLast { get { return false; } }
        public bool IsCurrentBeforeFirst { get { return true; } }
        public bool MoveCurrentTo(object item) { return false; }
        public bool MoveCurrentToFirst() { return false; }
        public bool MoveCurrentToLast() { return false; }
        public bool MoveCurrentToNext() { return false; }
        public bool MoveCurrentToPosition(int position) { return false; }
        public bool MoveCurrentToPrevious() { return false; }
        public event EventHandler CurrentChanged { add { } remove { } }
        public event CurrentChangingEventHandler CurrentChanging { add { } remove { } }
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { var changing = _source as INotifyCollectionChanged; if (changing != null) changing.CollectionChanged += value; }
            remove { var changing = _source as INotifyCollectionChanged; if (changing != null) changing.CollectionChanged -= value; }
        }
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    sealed class ModuleInitializerAttribute : Attribute { }
}
