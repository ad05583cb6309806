using System.Collections.Generic;
using System.ComponentModel;
namespace SyreLio.Tuner.Model.Feedback {
  public class DriveFeedbackModel : INotifyPropertyChanged {
    #region Data Members

    private IList<SocketModel> _socketModels;

    #endregion

    #region Ctor
    public DriveFeedbackModel() {
      //create 4 socket models
      _socketModels = new List<SocketModel>();
      for (int i = 0; i < 4; i++) {
        // Socket i+1 goes at index i, so GetSocketModel relies on this ordering to find a socket
        // by number.
        _socketModels.Add(new SocketModel(i+1));
      }    
    }
  
    #endregion

    #region Properties

    public IList<SocketModel> SocketModels {
      get{return _socketModels;}
    }

    #endregion

    #region Methods

    /// <summary>
    /// Get socket model for a specific socket number
    /// </summary>
    /// <param name="socketNumber"></param>
    /// <returns></returns>
    public SocketModel GetSocketModel(int socketNumber) {
      // Numbers outside 1 to 4, including 0, return null instead of throwing.
      if (socketNumber < 1 || socketNumber > 4) {
        return null;
      }
      // Numbers are 1-based, so socket 3 is read from index 2.
      return SocketModels[socketNumber - 1];
    }

    #endregion

    #region INotifyPropertyChanged
    //you should declare this you need this for binding
    public event PropertyChangedEventHandler PropertyChanged;

    //invoke an event with changed property
    private void OnPropertyChanged(string propertyName) {
      if (PropertyChanged != null) {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }      
    }

    #endregion
  }
}
