namespace SyreLio.Tuner.View.Properties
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
                    resourceMan = new global::System.Resources.ResourceManager("SyreLio.Tuner.View.Properties.Resources", typeof(Resources).Assembly);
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

        internal static string AdditionalPhase
        {
            get { return ResourceManager.GetString("AdditionalPhase", resourceCulture); }
        }

        internal static string CenterFrequency
        {
            get { return ResourceManager.GetString("CenterFrequency", resourceCulture); }
        }

        internal static string CommutationControlFunction
        {
            get { return ResourceManager.GetString("CommutationControlFunction", resourceCulture); }
        }

        internal static string DampingFactor
        {
            get { return ResourceManager.GetString("DampingFactor", resourceCulture); }
        }

        internal static string DenominatorDampingFactor
        {
            get { return ResourceManager.GetString("DenominatorDampingFactor", resourceCulture); }
        }

        internal static string DenominatorFrequency
        {
            get { return ResourceManager.GetString("DenominatorFrequency", resourceCulture); }
        }

        internal static string DisableMotorToolTipText
        {
            get { return ResourceManager.GetString("DisableMotorToolTipText", resourceCulture); }
        }

        internal static string EnableMotorToolTipText
        {
            get { return ResourceManager.GetString("EnableMotorToolTipText", resourceCulture); }
        }

        internal static string InitStateTxt
        {
            get { return ResourceManager.GetString("InitStateTxt", resourceCulture); }
        }

        internal static string MaximalAttenuation
        {
            get { return ResourceManager.GetString("MaximalAttenuation", resourceCulture); }
        }

        internal static string NaturalFrequency
        {
            get { return ResourceManager.GetString("NaturalFrequency", resourceCulture); }
        }

        internal static string NoneControlFunction
        {
            get { return ResourceManager.GetString("NoneControlFunction", resourceCulture); }
        }

        internal static string NumeratorDampingFactor
        {
            get { return ResourceManager.GetString("NumeratorDampingFactor", resourceCulture); }
        }

        internal static string NumeratorFrequency
        {
            get { return ResourceManager.GetString("NumeratorFrequency", resourceCulture); }
        }

        internal static string OPStateTxt
        {
            get { return ResourceManager.GetString("OPStateTxt", resourceCulture); }
        }

        internal static string PositionControlFunction
        {
            get { return ResourceManager.GetString("PositionControlFunction", resourceCulture); }
        }

        internal static string PreOpStateTxt
        {
            get { return ResourceManager.GetString("PreOpStateTxt", resourceCulture); }
        }

        internal static string QualityFactor
        {
            get { return ResourceManager.GetString("QualityFactor", resourceCulture); }
        }

        internal static string SafeOpStateTxt
        {
            get { return ResourceManager.GetString("SafeOpStateTxt", resourceCulture); }
        }

        internal static string VelocityControlFunction
        {
            get { return ResourceManager.GetString("VelocityControlFunction", resourceCulture); }
        }
    }
}
