using System.Collections.ObjectModel;
using SyreLio.DriveProgramming.Model.Interface;

namespace SyreLio.DriveProgramming.Model
{
    /// <summary>
    /// The output pane's messages (strings, compiler and base messages, compile responses), in the
    /// order they came.
    /// </summary>
    public class OutputModel : IOutputModel
    {
        private ObservableCollection<object> _messages = new ObservableCollection<object>();

        public ObservableCollection<object> Messages
        {
            get { return _messages; }
            set { _messages = value ?? new ObservableCollection<object>(); }
        }

        public void AddMessage(object message)
        {
            if (message != null)
                _messages.Add(message);
        }

        public void Clear()
        {
            _messages.Clear();
        }
    }
}
