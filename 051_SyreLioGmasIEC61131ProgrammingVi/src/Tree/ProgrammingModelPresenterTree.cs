/*
 * Holds a programming model for a tree view model and calls virtual hooks so subclasses detach
 * from the old model and attach to the new one whenever it is assigned.
 */
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Tree
{
	public class ProgrammingModelPresenterTree : TreeModelWithContent, IProgrammingModelPresenter
	{
		ProgrammingModel programmingModel;
		public ProgrammingModelPresenterTree(ProgrammingModel pm)
		{
			ProgrammingModel = pm;
		}

		public ProgrammingModelPresenterTree():this((ProgrammingModel)null)
		{
		}

        public ProgrammingModel ProgrammingModel
		{
			get
			{
				return programmingModel;
			}
			set
			{
				// The old model is detached before the field changes, so the hook still sees it; a
				// null on either side skips that hook.
				ProgrammingModel oldValue = ProgrammingModel;
				if (oldValue != null)
				{
					UninitializePresenter(oldValue);
				}
				programmingModel = value;
				if (value != null)
				{
					InitializePresenter(value);
				}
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
