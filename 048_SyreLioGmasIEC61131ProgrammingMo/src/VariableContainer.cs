namespace SyreLio.GmasIEC61131Programming.Model
{
    public class VariableContainer : POUContainer, IVariableContainer
    {
        public VariableContainer(string name, VariableModel variable) : base(name, variable) { }

        public VariableModel Variable
        {
            get { return POU as VariableModel; }
            set { POU = value; OnPropertyChanged("Variable"); }
        }
    }
}
