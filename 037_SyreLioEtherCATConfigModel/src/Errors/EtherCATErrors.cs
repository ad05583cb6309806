/*
 * Reports EtherCAT master result codes to the user, the log and NewMessage subscribers, using a
 * shared static ErrorClassifications table to turn codes into text. GetErrorMessage is the common
 * step: a nonzero code becomes its table text, and zero becomes the caller's function name. The
 * ShowErrorOutput overloads that take a code skip a message equal to the last one sent. That last
 * message is kept in the static errorMessageOld, shared across all instances, and
 * ClearErrorMessageOldString lets the next repeat through.
 */
using System;
using System.Windows.Forms;
using Common.Logging;
using SyreLio.Core.Messages;


namespace SyreLio.EtherCATConfig.Model.Errors
{
  public class EtherCATErrors
    : IMessageProducer
  {
    private static readonly ILog Log = LogManager.GetLogger(typeof(EtherCATErrors));
    private static readonly ErrorClassifications ErrClassifications = new ErrorClassifications();

    /// <summary>
    /// Because this is static, every instance shares it. Only the code-taking ShowErrorOutput
    /// overloads read or set it.
    /// </summary>
    private static string errorMessageOld = string.Empty;
    public static void ClearErrorMessageOldString()
    {
      errorMessageOld = string.Empty;
    }

    public static string GetErrorString(int error)
    {
      return ErrClassifications.GetErrorString(error);
    }
    public static string GetErrorString(string strError)
    {
      int parsedValue;
      SyreLio.Core.Base.Strings.StringHelper.TryParseHexInt32(strError, out parsedValue);

      return ErrClassifications.GetErrorString(parsedValue);
    }

    /// <summary>
    /// Returns true only for 0x8003. A mapped nonzero code goes to the output and to a dialog. An
    /// unmapped code, or 0, shows the connection dialog instead.
    /// </summary>
    public bool ShowErrorTextMessage(string nameFunction, int error, string add = "")
    {
      string strError = GetErrorMessage(error, nameFunction);
      if (!string.IsNullOrEmpty(strError) && error != 0)
      {
        ShowErrorOutput(nameFunction, error);
        switch (error)
        {
          case 0x8003: // general error
            ErrorProcessing.ErrorDispatchingService.Instance.ShowErrorMessage(
              ErrorProcessing.MessageCategoryEnum.Error, true, "Error8003");
            return true;
          case 0x8031:
            ErrorProcessing.ErrorDispatchingService.Instance.
              ShowErrorMessage(ErrorProcessing.MessageCategoryEnum.Error, true, "Error8031", add);
            return false;
          default:
            ErrorProcessing.ErrorDispatchingService.Instance.ShowErrorMessage(ErrorProcessing.MessageCategoryEnum.Error, true, "funcion",
              strError);
            break;
        }
      }
      else
      {
        // Reached when the code is 0 or missing from the table. When it is missing, strError is
        // already empty.
        Log.Error(string.Format("Function: {1} Error 0x{0:X4} did not in list", error, strError));
        // For 0, GetErrorMessage returned the function name, so it is cleared here and that name
        // is not passed to the dialog.
        if (error == 0)
          strError = string.Empty;
        ErrorProcessing.ErrorDispatchingService.Instance.ShowErrorMessage(ErrorProcessing.MessageCategoryEnum.Initialization, true, "CannotEstablishConnection",
          strError);
      }
      return false;
    }

    public void ShowtextOutput(string text)
    {
      // Pumps pending window messages before raising the event. The Sleep below then blocks the
      // caller for 100 ms on each call.
      System.Windows.Forms.Application.DoEvents();

      InvokeNewMessage(new EtherCATTextMessage(this, text));
      Log.Info(text);
      System.Threading.Thread.Sleep(100);
    }

    public void ShowWarningOutput(string text)
    {
      System.Windows.Forms.Application.DoEvents();

      InvokeNewMessage(new EtherCATWarningMessage(this, text));
      Log.Warn(text);
      System.Threading.Thread.Sleep(100);
    }

    public void ShowErrorOutput(string text)
    {
      System.Windows.Forms.Application.DoEvents();

      InvokeNewMessage(new EtherCATErrorMessage(this, text));
      Log.Error(text);
      System.Threading.Thread.Sleep(100);
    }

    public void ShowErrorOutput(string nameFunction, int error)
    {
      System.Windows.Forms.Application.DoEvents();

      string strError = GetErrorMessage(error, nameFunction);
      // Skips the event when the text equals the previous one. For example, two 0x8011 results in
      // a row raise one message but are logged twice.
      if (!strError.Equals(errorMessageOld))
      {
        errorMessageOld = strError;
        InvokeNewMessage(new EtherCATErrorMessage(this, strError));

      }
      Log.Error(string.Format("Function-{0}, error=0x{1:X}, {2}", nameFunction, error, strError));
    }

    public void ShowErrorOutput(string nameFunction, int error, string slaveName)
    {
      System.Windows.Forms.Application.DoEvents();

      string strError = GetErrorMessage(error, nameFunction);
      // The prefix is part of the compared text, so the same code from slaves A and B raises two
      // messages.
      strError = "Slave " + slaveName + ": " + strError;
      if (!strError.Equals(errorMessageOld))
      {
        errorMessageOld = strError;
        InvokeNewMessage(new EtherCATErrorMessage(this, strError));
      }
      Log.Error(string.Format("Function-{0}, error=0x{1:X}, {2}", nameFunction, error, strError));
    }

    public void ErrorToLog(string nameFunction, int error)
    {
      string strError = GetErrorMessage(error, nameFunction);
      Log.Error(strError);
    }

    public static string GetErrorMessage(int error, string nameFunction)
    {
      string strError;
      if (error != 0)
      {
        string classError = ErrClassifications.GetErrorString(error);
        strError = classError;
      }
      else
      {
        // Zero means no error, so the function name is used as the text.
        strError = nameFunction;
      }
      return strError;
    }

    /// <summary>
    /// Unlike ShowErrorOutput, this has no duplicate check: every call raises the event and shows a
    /// dialog.
    /// </summary>
    public void ShowErrorOutputMessage(string nameFunction, int error)
    {
      string strError = GetErrorMessage(error, nameFunction);
      InvokeNewMessage(new EtherCATErrorMessage(this, strError));
      Log.Error(strError);
      ErrorProcessing.ErrorDispatchingService.Instance.
                  ShowErrorMessage(ErrorProcessing.MessageCategoryEnum.Error, true, "funcion", strError);
    }

    public event MessageHandler NewMessage;

    private void InvokeNewMessage(BaseMessage message)
    {
      // Copying the delegate to a local avoids a null call if the last handler unsubscribes
      // between the check and the call.
      var handler = NewMessage;
      if (handler != null)
        handler(message);
    }
  }
}
