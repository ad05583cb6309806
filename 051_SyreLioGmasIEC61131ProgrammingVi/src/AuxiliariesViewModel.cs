/*
 * Holds the display state of an auxiliaries panel: which auxiliary views are shown, whether
 * graphics are allowed for the selected component, and the current programming model. The
 * constructor subscribes to the selection model, and AllowGraphic is recomputed on each selection
 * change. Setters store the value and then notify: LayoutType raises both PropertyChanged and
 * LayoutTypeChanged, while ProgrammingModel raises only ProgrammingModelChanged.
 */
using System.ComponentModel;
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel
{
    public class AuxiliariesViewModel : INotifyPropertyChanged
    {
        private bool allowGraphic;
        private AuxiliariesLayoutType layoutType;
        private ProgrammingModel programmingModel;

        public AuxiliariesViewModel(SelectionModel selection)
        {
            Selection = selection;
            // Until the first selection change arrives, AllowGraphic keeps its default of false.
            selection.SelectedComponentChanged += OnSelectedComponentChanged;

            // Both flags are combined so that both auxiliary views start visible; no outside
            // listener can be attached yet when this setter fires.
            LayoutType = AuxiliariesLayoutType.ShowFirst | AuxiliariesLayoutType.ShowSecond;
        }

        public SelectionModel Selection { get; set; }

        public ProgrammingModel ProgrammingModel
        {
            get { return programmingModel; }
            set
            {
                // There is no equality check, so assigning the same model again still raises
                // ProgrammingModelChanged.
                programmingModel = value;
                var handler = ProgrammingModelChanged;
                if (handler != null)
                {
                    handler(this, System.EventArgs.Empty);
                }
            }
        }

        public AuxiliariesLayoutType LayoutType
        {
            get { return layoutType; }
            set
            {
                layoutType = value;
                OnPropertyChanged("LayoutType");
                var handler = LayoutTypeChanged;
                if (handler != null)
                {
                    handler(this, System.EventArgs.Empty);
                }
            }
        }

        public bool AllowGraphic
        {
            get { return allowGraphic; }
            set
            {
                allowGraphic = value;
                OnPropertyChanged("AllowGraphic");
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        private void OnSelectedComponentChanged(object sender, System.EventArgs e)
        {
            // A cleared selection disables graphics without calling the component check.
            if (Selection.SelectedComponent == null)
            {
                AllowGraphic = false;
                return;
            }

            AllowGraphic = ComponentModel.IsGraphicsEnabled(Selection.SelectedComponent);
        }

        public event System.EventHandler LayoutTypeChanged;

        private void OnPropertyChanged(string name)
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        public event System.EventHandler ProgrammingModelChanged;
    }
}
