namespace SyreLio.View.Main.Actions.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("SyreLio.View.Main.Actions.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string EASclosing
        {
            get { return ResourceManager.GetString("EASclosing", resourceCulture); }
        }

        internal static string EtherCAT_Configuration
        {
            get { return ResourceManager.GetString("EtherCAT_Configuration", resourceCulture); }
        }

        internal static string EtherCAT_Configuration_Cannot_Close
        {
            get { return ResourceManager.GetString("EtherCAT_Configuration_Cannot_Close", resourceCulture); }
        }

        internal static string SaveWorkspaceOnExit
        {
            get { return ResourceManager.GetString("SaveWorkspaceOnExit", resourceCulture); }
        }
    }
}
