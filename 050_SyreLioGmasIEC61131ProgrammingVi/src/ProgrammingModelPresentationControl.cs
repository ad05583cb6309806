/*
 * A user control that holds one ProgrammingModel and calls empty virtual hooks when it changes:
 * UninitializePresenter for the old model, then InitializePresenter for the new one, for
 * subclasses to override.
 */
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Model;


namespace SyreLio.GmasIEC61131Programming.View
{
    public class ProgrammingModelPresentationControl : UserControl, IProgrammingModelPresenter
    {
        private ProgrammingModel programmingModel;

        public ProgrammingModelPresentationControl(ProgrammingModel pm)
        {
            // Assigning through the property runs InitializePresenter from the constructor, before
            // a subclass constructor body has run.
            ProgrammingModel = pm;
        }

        public ProgrammingModelPresentationControl()
            : this(null)
        {

        }

        public ProgrammingModel ProgrammingModel
        {
            set
            {
                // Assigning the same model again still runs uninitialize and then initialize on
                // it, and assigning null only uninitializes.
                if (programmingModel != null)
                {
                    UninitializePresenter(programmingModel);
                }

                programmingModel = value;

                if (value != null)
                {
                    InitializePresenter(value);
                }
            }
            get
            {
                return programmingModel;
            }
        }


        public virtual void InitializePresenter(ProgrammingModel pm)
        {
        }

        public virtual void UninitializePresenter(ProgrammingModel pm)
        {
        }
    }
}
