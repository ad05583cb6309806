/*
 * Wraps one program or graphic, stored in the base container's POU slot under a display name,
 * together with the programming model it belongs to. The program and graphic constructors only
 * choose a name and hand off to the general constructor, which passes the name and object to the
 * base. Program and Graphic are two typed views of the same slot, and EditorContext picks the
 * context of whichever object is present.
 */
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools
{
    public class ObjectDepositaryViewModel : POUContainer, IProgramContainer, IGraphicContainer, IProjectContainer, IProjectModelContainer
    {

        /// <summary>
        /// A null program still builds a container; its name falls back to the literal "Program",
        /// just as a null graphic falls back to "Graphic".
        /// </summary>
        public ObjectDepositaryViewModel(ProgrammingModel programming, ProgramModel program) : this(programming, program,(program == null) ? "Program" : program.Name)
        {

        }

        public ObjectDepositaryViewModel(ProgrammingModel programming, GraphicModel graphic) : this(programming, graphic, (graphic == null) ? "Graphic" : graphic.NameWithoutExtension)
        {

        }



        public ObjectDepositaryViewModel(ProgrammingModel programming,IProjectContainer pou, string name) : base(name, pou)
        {
            this.ProgrammingModel = programming;
        }


        public ProgramModel Program
        {
            get
            {
                // The as cast gives null when the POU slot holds a graphic or anything else that
                // is not a ProgramModel.
                return this.POU as ProgramModel;
            }
            set
            {
                // Program and Graphic share this single slot, so setting one overwrites whatever
                // the other had stored.
                this.POU = value;
                OnPropertyChanged("Program");
            }
        }



        public GraphicModel Graphic
        {
            get
            {
                return this.POU as GraphicModel;
            }
            set
            {
                this.POU = value;
                OnPropertyChanged("Graphic");
            }
        }


        public IEditorContext EditorContext
        {
            get
            {
                // Priority order is program, then graphic, then project; null comes back only when
                // all three are absent.
                if (this.Program != null)
                return this.Program.EditorContext;

                if (this.Graphic != null)
                return this.Graphic.EditorContext;

                if (this.Project != null)
                return this.Project.EditorContext;

                return null;
            }
        }

        public ProgrammingModel ProgrammingModel
        {
            get { return programmingModel; }
            set
            {
                programmingModel = value;
                OnPropertyChanged("ProgrammingModel");
            }
        }



        private ProgrammingModel programmingModel;

        public void CreateControls()
        {
          
        }
    }
}
