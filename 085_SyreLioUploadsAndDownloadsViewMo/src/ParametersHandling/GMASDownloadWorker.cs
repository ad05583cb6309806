namespace SyreLio.UploadsAndDownloads.ViewModel.ParametersHandling
{
	using System.ComponentModel;
	using System.IO;
	using System.Threading;
	using System.Windows.Forms;

	using SyreLio.Communication.Base;
	using SyreLio.Communication.GMAS;
	using SyreLio.ErrorProcessing;
	using SyreLio.Main.Model;
	using SyreLio.Target.Model;
	using SyreLio.Target.Model.ErrorHandling;
	using SyreLio.UploadsAndDownloads.Model;
	using SyreLio.UploadsAndDownloads.Model.ParametersHandling;
	using SyreLio.UploadsAndDownloads.ViewModel.Properties;
	using SyreLio.Workspace.Model;

	using GalaSoft.MvvmLight.Messaging;

	using Emt = DraleLix.GMAS.MMCLibDotNET;

	/// <summary>
	/// Downloading parameters to GMAS Target.
	/// </summary>
	public class GMASDownloadWorker : UploadDownloadWorker
	{
		#region Constants and Fields

		/// <summary>
		/// True, if process is called from Work Flow Designer
		/// </summary>
		public bool IsFromWFD = false;

		/// <summary>
		/// Model reference.
		/// </summary>
		public UpDownloadHandlingParamsModel _dmodel;

		/// <summary>
		/// The workspace.
		/// </summary>
		private WorkspaceModel workspace;

		/// <summary>
		/// The _target.
		/// </summary>
		private TargetModel _target;

		/// <summary>
		/// Flag indicate if download process finish 
		/// </summary>
		private bool _downloadFinished = true;

		/// <summary>
		/// Byte length of the parameter file being sent, read before the transfer starts. Nothing
		/// in this class reads it afterwards.
		/// </summary>
		private long _downloadParamsFileSize;
		#endregion

		#region Public Methods

		/// <summary>
		/// This function will be called when parameters download process start
		/// </summary>
		/// <param name="handle"> Handle </param>
		/// <param name="type">Loading Type</param>
		public void GMASDownloadOnStart(int handle, Emt.LoadType type)
		{
			string desc = type.ToString();
			this._dmodel.Description = desc;
			this._dmodel.End = false;
		}

		/// <summary>
		/// This function will be called while the Loading process  is in progress
		/// </summary>
		/// <param name="comHandle"> Communication Handle </param>
		/// <param name="type">Loading Type</param>
		/// <param name="dataSize">The length of data that the drive is sending</param>
		/// <param name="stage">The stage of loading process that developer can follow the complete process steps</param>
		public void GMASDownloadOnProgress(int comHandle, Emt.LoadType type, uint dataSize, Emt.Stage stage)
		{
		}

		/// <summary>
		/// This function will be called when sending all the data had finished.
		/// </summary>
		/// <param name="comHandle"> Communication Handle </param>
		/// <param name="type">Loading Type</param>
		/// <param name="error">Error Object</param>
		public void GMASDownloadOnFinish(int comHandle, Emt.LoadType type, Emt.Error error)
		{
			string  desc = type.ToString();
			this._dmodel.Description = desc;
			this._dmodel.End = true;

			// Sending the file is not enough on its own. The controller has to commit the
			// parameters to persistent memory before the download counts as finished, so a failed
			// transfer is not committed and a failed commit marks the whole download failed.
			if (error == Emt.Error.NoError && this.LoadParameters())
			{
				this._dmodel.Status = UpDownloadStaus.Success;
			}
			else
			{
				this._dmodel.Status = UpDownloadStaus.Failure;
			}

			// Setting this flag releases the polling loop in _worker_DoWork. If the finish
			// callback never comes, that loop never ends.
			this._downloadFinished = true;
		}

		/// <summary>
		/// The _worker_ do work.
		/// </summary>
		/// <param name="sender">
		/// The sender.
		/// </param>
		/// <param name="e">
		/// The e.
		/// </param>
		public override void _worker_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				// The model, workspace and target are captured on the worker thread at start. The
				// callbacks later write status to the same model instance.
				this._dmodel = UploadHandlingParamsVM.UpDownloadModel;
				workspace = MainModel.Instance.Workspace;
				this._target = UploadHandlingParamsVM.UpDownloadParamsModel.Target;

				string filePath = UploadHandlingParamsVM.UpDownloadParamsModel.Source.Path;
                // A missing file fails at once with a user message and never reaches the
                // controller.
                if (!File.Exists(filePath))
				{
					this._dmodel.Status = UpDownloadStaus.Failure;
				    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "fileNotExist", filePath);
					return;
				}

				// Any target whose communication is not GMAS fails silently, with no message
				// shown.
				var gmasCommunication = this._target.Communication as IGMASCommunication;
				if (gmasCommunication == null)
				{
					this._dmodel.Status = UpDownloadStaus.Failure;
					return;
				}

                FileInfo fi = new FileInfo(filePath);
                this._downloadParamsFileSize = fi.Length;

				var startUp = new Emt.GMASStartOperationCallback(GMASDownloadOnStart);
				var progressUp = new Emt.GMASProgressOperationCallback(GMASDownloadOnProgress);
				var finisUp = new Emt.GMASFinishOperationCallback(GMASDownloadOnFinish);
				var success = false;
				try
				{
					// The flag is cleared before the call, so a finish callback that fires during
					// DownloadParameters still releases the wait below.
					this._downloadFinished = false;

					// The cast assumes the IGMASCommunication instance is a GMASCommunication. Any
					// other implementation throws here, and the inner catch turns that into a
					// plain failure.
					success = (gmasCommunication as GMASCommunication).DownloadParameters(filePath, startUp, progressUp, finisUp);
				}
				catch (System.Exception)
				{
					success = false;
				}

				if (!success)
				{
					// When run from the Work Flow Designer, the error goes to the error event
					// instead of a modal panel, so no dialog blocks the flow.
					if (!this.IsFromWFD)
					{
						Core.UI.DynamicDialog.MessagePanel.ShowErrorMessagePanel(Resource.DownloadGMASParamsTitle, string.Format(Resource.DownloadGMASParamsMessage, this._target.Name), MessageBoxButtons.OK);
					}
					else
					{
						var item = new ErrorItem(this._target.Name, string.Format(Resource.LogDownloadGMASParams, this._target.Name), true);
						this.OnWorkerCheckErrorEvent(item);
					}

					this._dmodel.Status = UpDownloadStaus.Failure;
					return;
				}

				// DownloadParameters only starts the transfer, so the worker thread polls once a
				// second until the finish callback reports completion.
				while (!this._downloadFinished)
				{
					Thread.Sleep(1000);
				}
			}
			catch (System.Exception)
			{
				this._dmodel.Status = UpDownloadStaus.Failure;
				workspace.InvokeNewMessage(new Core.Messages.ErrorMessage(this.workspace, string.Format(Resource.WithMessage, Core.Messages.ErrorMessage.Errors[(int)Core.Messages.ErrorMessage.ErrorCode.ProcessFailed], this._target.Name), (int)Core.Messages.ErrorMessage.ErrorCode.ProcessFailed));
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// The GMAS is loading all the parameters into persistence memory.
		/// </summary>
		/// <returns>
		/// True if success false if failed
		/// </returns>
		private bool LoadParameters()
		{
			// Only the TCP communication class can commit parameters. Any other kind returns
			// false, so the download is reported as failed.
			var gmasCommunication = this._target.Communication as GMASCommunicationTCP;

			if (gmasCommunication == null)
			{
				return false;
			}

			GMAS_ERROR result = new GMAS_ERROR();

			COMMAND_RESULT res = gmasCommunication.LoadParametersBase(ref result);

			// Success needs both conditions: the command was sent and the controller reported
			// error ID zero.
			if (res == COMMAND_RESULT.COMMAND_OK && result.errorID == 0)
			{
				return true;
			}

			// A nonzero error ID is translated against the target version. A message flagged as a
			// warning is passed on as an error item, and the result still counts as success.
			if (result.errorID != 0)
			{
				DeviceErrorMessage message;
				DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(result.errorID, this._target.Version, out message);

                // When the message is a real error outside the designer, it is shown to the user
                // and the method falls through to return false.
                if (message.IsError && !IsFromWFD)
				{
					ErrorDispatchingService.Instance.ShowErrorMessage(message);
				}
				else
				{
					var item = new ErrorItem(this._target.Name, message.Details.Trim(), true);

                    // Inside the designer, the item keeps the message's error/warning severity.
                    if (IsFromWFD)
                        item.IsError = message.IsError;

					this.OnWorkerCheckErrorEvent(item);
					return !message.IsError;
				}
			}

			return false;
		}

		#endregion
	}
}
