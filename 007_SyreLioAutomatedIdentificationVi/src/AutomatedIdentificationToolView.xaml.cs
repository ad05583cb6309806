/*
 * Hosts the automated identification tool as a WPF user control. When the tool model is assigned,
 * it is cast to the identification view-model and becomes the data context for the XAML bindings.
 * The help key is read from that view-model, with a fixed default.
 */
using System;
using System.Windows.Controls;
using SyreLio.AutomatedIdentification.ViewModel;
using SyreLio.Core.Model;
using SyreLio.Tools.Model;
using SyreLio.View.Tools;

namespace SyreLio.AutomatedIdentification.View
{
    /// <summary>
    /// Interaction logic for AutomatedIdentificationToolView.xaml
    /// </summary>
    public partial class AutomatedIdentificationToolView : UserControl, IToolView, IHelpService
    {
        #region Properties

        /// <summary>
        /// The view-model
        /// </summary>
        private AutomatedIdentificationToolViewModel _automatedIdentificationToolViewModel;

        #endregion

        #region Ctors
        /// <summary>
        /// Ctor
        /// </summary>
        public AutomatedIdentificationToolView()
        {
            InitializeComponent();
        }

        #endregion

        public IToolModel ToolModel
        {
            get
            {
                return _automatedIdentificationToolViewModel;
            }

            set
            {
                // A model of any other type gives null from the `as` cast, which clears the data
                // context and makes the getter return null.
                _automatedIdentificationToolViewModel = value as AutomatedIdentificationToolViewModel;
                DataContext = _automatedIdentificationToolViewModel;
            }
        }

        public string HelpKey
        {
            get
            {
                string helpKey = "";
                
                if (_automatedIdentificationToolViewModel != null)
                {
                    helpKey = _automatedIdentificationToolViewModel.HelpKey;
                }
                // The fallback key is used when no view-model is set or its help key is null or
                // empty.
                if (!String.IsNullOrEmpty(helpKey))
                {
                    return helpKey;
                }     
           
                  return "AutomatedIdentification_Using";          
                
            }
        }               
    }
}
