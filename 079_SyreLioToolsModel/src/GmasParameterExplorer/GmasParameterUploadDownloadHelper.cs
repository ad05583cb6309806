/*
 * Abstract base for a GMAS upload or download job, where each subclass supplies Start. The
 * protected operatable_* handlers pass each operation callback on to the matching public onStart,
 * onFinish, onFailed or onProgress event. IsStarted reports on whatever operation is held in
 * operatable, and GetVersion queries the device through IGMASCommunication.
 */
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using DraleLix.GMAS.MMCLibDotNET;
using System.Threading;


namespace SyreLio.Tools.Model.GmasParameterExplorer
{
  public abstract class GmasParameterUploadDownloadHelper
  {
    /// <summary>
    /// Assigned by subclasses; while it is null, IsStarted returns false.
    /// </summary>
    protected IGMASOperatable operatable;
    private Thread upDownLoadThread;

    public event GMASOperationCallback onStart;
    public event GMASOperationCallback onFinish;
    public event GMASOperationCallback onFailed;
    public event GMASOperationCallback onProgress;
    public IGMASCommunication IGMASCommunication { get; set; }

    public string DefaultFileLocation { get; set; }

    public string ProcessName { get; protected set; }

    /// <summary>
    /// The base class does nothing here; a running operation is only cancelled by an override.
    /// </summary>
    public virtual void Cancel()
    {
      
    }

    private void StartProcess()
    {
      this.Start();
    }

    /// <summary>
    /// Stores the path in DefaultFileLocation before calling the subclass Start, so Start can read
    /// it there; type is not used.
    /// </summary>
    public bool Start(string path, uint type)
    {
      DefaultFileLocation = path;
      return Start();
    }

    public abstract bool Start();


    public bool IsStarted()
    {
      bool result = false;
      if (operatable != null)
      {
        result = operatable.IsStarted();
      }
      return result;
    }

    /// <summary>
    /// Each forwarding handler checks for subscribers first, so a callback with no listeners is
    /// dropped instead of throwing.
    /// </summary>
    protected void operatable_onStart(GMASOperationCallbackParams param)
    {
      if (onStart != null)
      {
        onStart(param);
      }
    }

    protected void operatable_onFailed(GMASOperationCallbackParams param)
    {
      if (onFailed != null)
      {
        onFailed(param);
      }
    }

    protected void operatable_onFinish(GMASOperationCallbackParams param)
    {
      if (onFinish != null)
      {
        onFinish(param);

      }
    }

    protected void operatable_onProgress(GMASOperationCallbackParams param)
    {
      if (onProgress != null)
      {
        onProgress(param);
      }
    }

    /// <summary>
    /// Only COMMAND_OK counts as success; error details come back through the error argument.
    /// </summary>
    public bool GetVersion(out string version, ref GMAS_ERROR error)
    {
      // IGMASCommunication must be assigned before this call, or it throws a
      // NullReferenceException.
      COMMAND_RESULT result = IGMASCommunication.GetVersion(out version, ref error);
      return result == COMMAND_RESULT.COMMAND_OK;
    }   
  }
}
