using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace SyreLio.EtherCATDiagnostics.Action.Properties
{
    [DebuggerNonUserCode]
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resource
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Resource()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    ResourceManager manager = new ResourceManager("SyreLio.EtherCATDiagnostics.Action.Properties.Resource", typeof(Resource).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string Diagnostic_Tool
        {
            get { return ResourceManager.GetString("Diagnostic_Tool", resourceCulture); }
        }

        internal static string ResetCommStatistics_or_ResetCommDiagnostics_MMCException___
        {
            get { return ResourceManager.GetString("ResetCommStatistics_or_ResetCommDiagnostics_MMCException___", resourceCulture); }
        }
    }
}
