/*
 * A tab page that holds one ProgrammingModel and lets subclasses react when it is attached or
 * detached. Assigning ProgrammingModel first calls UninitializePresenter on the previous model,
 * then stores the new one, then calls InitializePresenter on it. A null on either side skips the
 * matching call. The hooks and EnableDebugging are virtual and empty here.
 */
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.TabContainer;

namespace SyreLio.GmasIEC61131Programming.View
{
    public class ProgrammingModelPresenterTabPage : BaseTabPageWithLayout, IProgrammingModelPresenter,IDebuggingPresenter
    {
        #region Ctors
        public ProgrammingModelPresenterTabPage(ProgrammingModel pm)
        {
            // Runs the setter, so a non-null pm reaches the virtual InitializePresenter before any
            // subclass constructor body has run.
            ProgrammingModel = pm;
        }
        
        /// <summary>
        /// Chains with null, so neither hook is called during construction.
        /// </summary>
        public ProgrammingModelPresenterTabPage()
            : this(null)
        {
        }
        #endregion

        #region ProgrammingModel

        ProgrammingModel programmingModel;
        public ProgrammingModel ProgrammingModel
        {
            get { return programmingModel; }
            set
            {
                if (ProgrammingModel != null)
                {
                    UninitializePresenter(ProgrammingModel);
                }

                programmingModel = value;

                if (ProgrammingModel != null)
                {
                    InitializePresenter(ProgrammingModel);
                }
            }
        }
        #endregion


        public virtual void InitializePresenter(ProgrammingModel pm) { }

        public virtual void UninitializePresenter(ProgrammingModel pm) { }



        #region IDebuggingPresenter Members

        public virtual void EnableDebugging(bool enableDebug)
        {
            
        }
        #endregion
    }
}
