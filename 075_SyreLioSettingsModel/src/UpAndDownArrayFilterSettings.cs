/*
 * Defines a settings category with no members of its own, whose only behaviour is handing the
 * fixed string "UpAndDownArrayFilter" to the CategoryItem base constructor.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using Microsoft.Practices.Prism.ViewModel;

namespace SyreLio.Settings.Model
{
    /// <summary>
    /// These attributes only silence static code analysis rules for the class and have no effect at
    /// run time.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Properties bound to XML")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "EAS confirmed not need")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings", Justification = "Path")]

    public class UpAndDownArrayFilterSettings : CategoryItem
    {
        /// <summary>
        /// Takes no arguments, so every instance passes the same literal to the base.
        /// </summary>
        public UpAndDownArrayFilterSettings() : base("UpAndDownArrayFilter")
        {
        }      
    }
}
