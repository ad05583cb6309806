using System.Windows;
using System.Windows.Controls;


namespace SyreLio.View.Tools
{
    using SyreLio.View.Model.Toolbar;

    /// <summary>
    /// Custom data template selector for toolbar container DataTemplate
    /// </summary>
    public class ToolbarItemTemplateSelector : DataTemplateSelector
    {
        #region PublicProperties
        /// <summary>
        /// Button template defined at app level
        /// </summary>
        public DataTemplate ButtonTemplate
        {
            get;
            set;
        }

        /// <summary>
        /// Toggle button template defined at app level
        /// </summary>
        public DataTemplate ToggleButtonTemplate
        {
            get;
            set;
        }

        /// <summary>
        /// Check box template defined at app level
        /// </summary>
        public DataTemplate CheckBoxTemplate
        {
            get;
            set;
        }
        
        /// <summary>
        /// Splitter template defined at app level
        /// </summary>
        public DataTemplate SplitterTemplate
        {
            get;
            set;
        }
        #endregion

        #region PublicMethods
        /// <summary>
        /// Select datatemplate based on type of the containing element.
        /// Method from base class overridden.
        /// </summary>
        /// <param name="item">Object containing toolbar items.</param>
        /// <param name="container">Object on which datatemplate to be applied.</param>
        /// <returns>Selected datatemplate</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The first matching check wins. If one of these view-model types derives from
            // another, this order decides which template it gets.
            if (item as ToolbarSplitterVM != null)
            {
                return this.SplitterTemplate;
            }

            if (item as ToolbarToggleButtonVM != null)
            {
                return this.ToggleButtonTemplate;
            }
            
            if (item as ToolbarCheckBoxVM != null)
            {
                return this.CheckBoxTemplate;
            }

            // Anything not matched above gets the button template, including null items. A
            // template property left unset makes the matching branch return null.
            return this.ButtonTemplate;
        }
        #endregion
    }
}
