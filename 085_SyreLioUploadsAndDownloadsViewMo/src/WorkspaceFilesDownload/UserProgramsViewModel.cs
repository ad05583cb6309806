using SyreLio.Core.UI.NotifyDirty;
using SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload;

namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload
{
    /// <summary>
    /// The user programs page: the drive and controller programs to download, held by its model.
    /// </summary>
    public class UserProgramsViewModel : WFDPageVMBase
    {
        private UserProgramsModel _model;

        public UserProgramsViewModel()
        {
            // The program lists start empty; the stage command and the import walk them.
            Model = new UserProgramsModel
            {
                DrivePrograms = new NotifyDirtyCollection<UserProgramBase>(),
                GmasIECPrograms = new NotifyDirtyCollection<UserProgramBase>(),
                GmasC_CPP_Programs = new NotifyDirtyCollection<UserProgramBase>()
            };
            Name = "UserPrograms";
        }

        public UserProgramsModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                // The handler is moved from the old model to the new one, so a replaced model no
                // longer marks this page dirty.
                if (_model != value)
                {
                    if (_model != null)
                        _model.DirtyChanged -= OnDirtyChanged;

                    _model = value;

                    if (_model != null)
                        _model.DirtyChanged += OnDirtyChanged;

                    OnPropertyChanged("Model");
                }
            }
        }
    }
}
