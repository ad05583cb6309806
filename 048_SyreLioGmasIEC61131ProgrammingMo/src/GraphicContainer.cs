namespace SyreLio.GmasIEC61131Programming.Model
{
    public class GraphicContainer : POUContainer, IGraphicContainer
    {
        public GraphicContainer(string name, GraphicModel graphic) : base(name, graphic) { }

        public GraphicModel Graphic
        {
            get { return POU as GraphicModel; }
            set { POU = value; OnPropertyChanged("Graphic"); }
        }
    }
}
