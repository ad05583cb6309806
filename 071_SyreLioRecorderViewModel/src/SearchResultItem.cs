/*
 * Holds one search hit as an untyped setup object paired with the string that names its parent.
 */
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.ViewModel
{
    public class SearchResultItem
    {
        private object setup;

        public object Setup
        {
            get { return setup; }
            set { setup = value; }
        }

        private string parent;

        public string Parent
        {
            get { return parent; }
            set { parent = value; }
        }
    }
}
