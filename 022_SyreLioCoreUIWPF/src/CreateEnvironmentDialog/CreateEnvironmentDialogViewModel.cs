/*
 * Backs a dialog that asks for an environment name and a parent folder. The constructor sets the
 * caption texts, builds the browse, commit and cancel commands, and then creates a
 * CreateEnvironmentDialogModel that holds the default location. Every PropertyChanged from the
 * model makes the commit command re-run canCreate, so the commit button follows the typed name and
 * location. Committing first raises OnCreateEnvironment, and a handler can veto it through the
 * Cancel flag on the event args. Only if nothing cancels is the window closed and Model.Commited
 * set to true; cancelling leaves it false.
 */
using Microsoft.Practices.Prism.Commands;
using System;
using System.ComponentModel;
using System.IO;
using SyreLio.Core.Base;
using System.Windows.Input;
using System.Windows;
using SyreLio.Core.UI.WPF.Properties;
using SyreLio.Core.UI.Tools;


namespace SyreLio.Core.UI.WPF.CreateEnvironmentDialog
{
  public class CreateEnvironmentDialogViewModel : ObservableObject
  {

    /// <summary>
    /// Raised from OnCreate before the window closes; a handler may set Cancel on the args to keep
    /// the dialog open.
    /// </summary>
    public event CreateEnvironmentHandler OnCreateEnvironment;


    #region C'Tor
    public CreateEnvironmentDialogViewModel(string title, string commitTitle, string locationTilte, string nameTitle, string defaultLocation, bool isNew = true)
    {
      this.Title = title;
      this.CommitTitle = commitTitle;
      this.LocationTitle = locationTilte;
      this.NameTitle = nameTitle;


      // The commands are created before Model is assigned because the Model setter hooks a handler
      // that calls cmdCommit.RaiseCanExecuteChanged, which needs the command to exist.
      this.cmdBrowse = new DelegateCommand(OnBrowse);
      this.cmdCommit = new DelegateCommand<Window>(OnCreate, this.canCreate);
      this.cmdCancel = new DelegateCommand<Window>(OnCancel);


      this.Model = new CreateEnvironmentDialogModel();
      this.Model.Location = defaultLocation;
      this.Model.IsNew = isNew;
      // Commited starts false and is set to true only in OnCreate, after a commit that no handler
      // cancelled.
      this.Model.Commited = false;
    }
    #endregion


    #region Private Member
    private string _title;
    private string _locationTilte;
    private string _nameTitle;
    private string _commitTitle;
    private CreateEnvironmentDialogModel _model;
    #endregion


    #region Properties

    public string Title
    {
      get { return _title; }
      set { _title = value; RaisePropertyChanged("Title"); }
    }

    public string LocationTitle
    {
      get { return _locationTilte; }
      set { _locationTilte = value; RaisePropertyChanged("LocationTitle"); }
    }

    public string NameTitle
    {
      get { return _nameTitle; }
      set { _nameTitle = value; RaisePropertyChanged("NameTitle"); }
    }


    public string CommitTitle
    {
      get { return _commitTitle; }
      set { _commitTitle = value; RaisePropertyChanged("CommitTitle"); }
    }

    /// <summary>
    /// Swapping the model moves the PropertyChanged subscription from the old instance to the new
    /// one, so only the current model drives the commit button; null is allowed on either side.
    /// </summary>
    public CreateEnvironmentDialogModel Model
    {
      get { return _model; }
      set
      {
        if (_model != null)
        {
          _model.PropertyChanged -= _model_PropertyChanged;
        }

        _model = value;

        if (_model != null)
        {
          _model.PropertyChanged += _model_PropertyChanged;
        }

        RaisePropertyChanged("Model");
      }
    }

    private void _model_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Any model property change, not only Name or Location, makes WPF query canCreate again.
      this.cmdCommit.RaiseCanExecuteChanged();
    }
    #endregion


    public ICommand CreateEnvironmentCmd { get; set; }
    public DelegateCommandBase cmdBrowse { get; private set; }
    public DelegateCommandBase cmdCommit { get; private set; }
    public DelegateCommandBase cmdCancel { get; private set; }



    private void OnBrowse()
    {
      // The browser opens at the current location, and the location is replaced only when Show
      // returns true, so a cancelled browse keeps the old value.
      var browser = new FolderBrowser(Properties.Resources.CreateEnvironment_FolderBrowserTitle, Model.Location);
      if (browser.Show())
      {
        Model.Location = browser.SelectedPath;
      }
    }


    /// <summary>
    /// The args carry the live Model with Cancel set to false, so changes a handler makes to the
    /// model stay in place. With no subscriber the commit always goes ahead.
    /// </summary>
    private void OnCreate(Window window)
    {
      bool cancel = false;
      if (this.OnCreateEnvironment != null)
      {
        var args = new CreateEnvironmentEventArgs(this.Model, false);
        this.OnCreateEnvironment(this, args);
        cancel = args.Cancel;
      }
      if (!cancel)
      {
        if (window != null)
        {
          window.Close();
        }
        // set ok flag
        this.Model.Commited = true;
      }
    }



    /// <summary>
    /// Returns true only for a non-empty name, a rooted location and a combined path the framework
    /// accepts. Example: location C:\Envs with name Demo gives root C:\ and path C:\Envs\Demo, so
    /// true; a relative location such as Envs has an empty root, so false; a name containing '\'
    /// fails the file-name check.
    /// </summary>
    private bool canCreate(Window window)
    {
      if (!string.IsNullOrEmpty(Model.Name))
      {
        try
        {
          // Check root directory
          string pathRoot = Path.GetPathRoot(Model.Location);
          if (string.IsNullOrEmpty(pathRoot))
          {
            return false;
          }

          // Check combined path
          string directoryName = Path.Combine(Model.Location, Model.Name);
          // Constructing the FileInfo makes the framework validate the combined path; if it
          // throws, the catch below returns false. The object itself is not used.
          var x = new FileInfo(directoryName);


          // Path contains invalid chars
          char[] invalidPathChars = Path.GetInvalidPathChars();
          if (directoryName.IndexOfAny(invalidPathChars) >= 0)
          {
            return false;
          }

          // Name contains invalid chars
          if (Model.Name.LastIndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
          {
            return false;
          }


        }
        catch (Exception)
        {
          // Exceptions from any of the path calls disable commit instead of escaping into command
          // evaluation.
          return false;
        }


        return true;
      }

      return false;
    }

    /// <summary>
    /// Cancel only closes the window; Model.Commited keeps its false value.
    /// </summary>
    private void OnCancel(Window window)
    {
      if (window != null)
      {
        window.Close();
      }
    }
  }
}
