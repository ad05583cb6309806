/*
 * Reads parameter values from a drive and writes them to a text file. UploadParamsFromDrive walks
 * the personality model's parameter dictionary and queries each editable scalar, structure-array
 * member and simple-array element that the upload filters keep. Each value is stored as a
 * "NAME=value" line in the model's Parameters list. CalcNumberOfParams computes the total count up
 * front so that IncreaseCounterAndReportProgress can turn the running count into a percent.
 * SendCommand separates link failures, which end the run, from refusals of a single parameter.
 * After the loops, a few identification queries (version, serial number, PAL version, CRC, ID) are
 * combined with the collected lines by ParametersTxtWriter. Status, description and counters are
 * all reported through the shared model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DraleLix.Common.EASComponents;
using DraleLix.Drive.EASComponents.Personality;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using DraleLix.Drive.EASComponents.Properties;

namespace DraleLix.Drive.EASComponents
{
    /// <summary>
    /// Runs one upload for the model handed to DoWork; every helper reads that model through the
    /// model field.
    /// </summary>
    internal class UploadParamsTxtWorker : Worker
    {
        /// <summary>
        /// Timeout passed to every query this worker sends, including the identification queries
        /// made before the file is written.
        /// </summary>
        private readonly int Timeout = 2000;
        /// <summary>
        /// Assigned in DoWork; every property and helper below dereferences it, so it has to be set
        /// first.
        /// </summary>
        private ParametersUploadDownloadModel model;

        /// <summary>
        /// Created on first use on the model; it collects the output lines in query order, which is
        /// also the order they are written to the file.
        /// </summary>
        private List<string> responsesData 
        { 
            get
            {
                if (model.Parameters == null)
                {
                    model.Parameters = new List<string>();
                }
                return model.Parameters;
            }
        }
        /// <summary>
        /// Created lazily on the model; SendCommand appends one ParameterError each time the drive
        /// refuses a query.
        /// </summary>
        private List<ParameterError> FailedParameters
        {
            get
            {
                if (model.FailedParameters == null)
                {
                    model.FailedParameters = new List<ParameterError>();
                }
                return model.FailedParameters;
            }
        }
        /// <summary>
        /// Proxies the model's counter so that progress read from the model always matches the
        /// worker's count.
        /// </summary>
        private int parametersRead
        {
            get
            {
                return model.ParametersRead;
            }
            set
            {
                model.ParametersRead = value;
            }
        }


        /// <summary>
        /// Only records the model and delegates; the cast expects a ParametersUploadDownloadModel
        /// whose Settings is an UploadTxtSettings.
        /// </summary>
        protected override void DoWork(IUploadDownloadModel uploadDownloadModel)
        {
            this.model = uploadDownloadModel as ParametersUploadDownloadModel;
            UploadParamsFromDrive();
        }




        private void UploadParamsFromDrive()
        {
            bool error = false;

            model.OperationStatus = OPERATION_STATUS.STARTED;
            model.Percent = -1; //Make sure that the percentage bar will move to 0.
            // Computed before any query is sent because IncreaseCounterAndReportProgress divides
            // by this total.
            model.ParametersCount = CalcNumberOfParams(model.Settings as UploadTxtSettings);
            parametersRead = 0;
            model.OperationStatus = OPERATION_STATUS.PROGRESSED;

            // When LoadToRAM is set, LD is sent before anything is read; if it fails, the run ends
            // FAILED before any parameter is queried.
            if ((model.Settings as UploadTxtSettings).LoadToRAM)
            {
                model.Description = LibraryErrorDescriptions.LoadParametersToRamBeforeStarting;
                IDriveErrorObject errorCode;
                string response;
                if (!model.Communication.SendCommandAnalyzeError("LD", out response, out errorCode, Timeout))
                {
                    error = true;
                    model.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.FailedLoadingParametersToRamError + (errorCode as DriveErrorObject).GetRelevantDescription());
                    model.OperationStatus = OPERATION_STATUS.FAILED;
                    return;
                }
            }

            model.Description = LibraryErrorDescriptions.UploadingParameters;
            model.OperationStatus = OPERATION_STATUS.PROGRESSED;

            // Each entry is one of three kinds, each handled in turn: a scalar, a structure array
            // whose members are queried one by one, or a simple array whose elements are queried
            // by index.
            foreach (DriveParameterBase parameter in model.Communication.PersonalityModel.ParametersDictionary.Values)
            {
                // A cancel only breaks out of the current loop; the cancel check after the loops
                // sets CANCELED and skips writing the file.
                if (model.cancelProcess)
                {
                    break;
                }
                string response;
                bool IsConnectionError;
                if (parameter is DriveParameterModel)
                {
                    DriveParameterModel param = parameter as DriveParameterModel;
                    // A scalar needs only Edit and no filter excluding it; View is not checked
                    // here, and CalcNumberOfParams applies the same test.
                    if (!(param.Edit && !IsParamFiltered(model.Settings as UploadTxtSettings, param.ParameterName)))
                    {
                        continue;
                    }
                    if (!SendCommand(parameter.ParameterName, out response, out IsConnectionError))
                    {
                        // SendCommand has already set FAILED, CommFailure and the description, so
                        // the method just returns.
                        if (IsConnectionError)
                        {
                            return;
                        }
                        // A refused query flags the run as having errors; without StopOnError, the
                        // parameter is left out of the file and the walk continues.
                        error = true;
                        if ((model.Settings as UploadTxtSettings).StopOnError)
                        {
                            model.OperationStatus = OPERATION_STATUS.FAILED;
                            return;
                        }
                        continue;
                    }
                    // A successful query adds a line such as "XY=12"; the progress counter moves
                    // only on success.
                    responsesData.Add(string.Format("{0}={1}", parameter.ParameterName, response));
                    IncreaseCounterAndReportProgress(model.ParametersCount);

                    continue;
                }
                if (parameter is DriveStructureArray)
                {
                    // A structure array without members contributes nothing, here and in the
                    // count.
                    if ((parameter as DriveStructureArray).DriveParameters == null)
                    {
                        continue;
                    }
                    foreach (DriveParameterModel param in (parameter as DriveStructureArray).DriveParameters.Values)
                    {
                        if (model.cancelProcess)
                        {
                            break;
                        }
                        // Structure members need both View and Edit, and the filter is matched on
                        // the member's own name.
                        if (!(param.View && param.Edit && !IsParamFiltered(model.Settings as UploadTxtSettings, param.ParameterName)))
                        {
                            continue;
                        }
                        if (!SendCommand(param.ParameterName, out response, out IsConnectionError))
                        {
                            if (IsConnectionError)
                            {
                                return;
                            }
                            error = true;
                            if ((model.Settings as UploadTxtSettings).StopOnError)
                            {
                                model.OperationStatus = OPERATION_STATUS.FAILED;
                                return;
                            }
                            continue;
                        }
                        responsesData.Add(string.Format("{0}={1}", param.ParameterName, response));
                        IncreaseCounterAndReportProgress(model.ParametersCount);
                    }
                    continue;
                }
                if (parameter is DriveSimpleArray)
                {
                    DriveSimpleArray simpleArray = parameter as DriveSimpleArray;
                    // Visibility is checked once on the whole array, and filtering is then checked
                    // per element.
                    if (!(simpleArray.View && simpleArray.Edit))
                    {
                        continue;
                    }

                    // Element 0 is never queried. With Size 5, the loop asks for indices 1 to 4,
                    // which is four queries; this matches the Size-1 added in CalcNumberOfParams.
                    for (int i = 1; i < (parameter as DriveSimpleArray).Size; i++)
                    {
                        if (model.cancelProcess)
                        {
                            break;
                        }
                        // The explicit index spares IsParamFiltered from parsing brackets out of
                        // the name.
                        if (IsParamFiltered(model.Settings as UploadTxtSettings, simpleArray.ParameterName, i))
                        {
                            continue;
                        }
                        // The query is sent as "NAME[i]" and stored as "NAME[i]=value".
                        if (!SendCommand(string.Format("{0}[{1}]", parameter.ParameterName, i), out response, out IsConnectionError))
                        {
                            if (IsConnectionError)
                            {
                                return;
                            }
                            error = true;
                            if ((model.Settings as UploadTxtSettings).StopOnError)
                            {
                                model.OperationStatus = OPERATION_STATUS.FAILED;
                                return;
                            }
                            continue;
                        }
                        responsesData.Add(string.Format("{0}[{1}]={2}", parameter.ParameterName, i, response));
                        IncreaseCounterAndReportProgress(model.ParametersCount);
                    }
                }
            }
            // USB and IP connections add a fixed list of extra parameters after the personality
            // walk; CalcNumberOfParams adds the same list length to the total.
            if (model.Communication is DriveUSBCommunication || model.Communication is DriveIPCommunication)
            {
                foreach (string parameter in AdditionalParametersToUpload.USBAndUDPComParameters)
                {
                    if (model.cancelProcess)
                    {
                        break;
                    }
                    string response;
                    bool IsConnectionError;
                    if (!SendCommand(parameter, out response, out IsConnectionError))
                    {
                        if (IsConnectionError)
                        {
                            return;
                        }
                        error = true;
                        if ((model.Settings as UploadTxtSettings).StopOnError)
                        {
                            model.OperationStatus = OPERATION_STATUS.FAILED;
                            return;
                        }
                        continue;
                    }
                    responsesData.Add(string.Format("{0}={1}", parameter, response));
                    IncreaseCounterAndReportProgress(model.ParametersCount);
                }
            }

            // Reached after a cancel whichever loop it broke, because the outer loop checks the
            // flag on its next pass.
            if (model.cancelProcess)
            {
                model.OperationStatus = OPERATION_STATUS.CANCELED;
                return;
            }

            // Without a store path, the values stay only in the model and the run ends without
            // writing a file.
            if (model.StorePath != null)
            {
                model.Percent = -1;
                model.Description = LibraryErrorDescriptions.SavingFile;
                // Copied, so the rewriting below changes only the written file and not the model's
                // Parameters list.
                List<string> parameters = new List<string>(responsesData);
                // On hardware other than SimplIQ, the first line that starts with each special
                // name and has a non-zero value is rewritten to 0, and its real value is appended
                // at the end. For example, "RM=1" becomes "RM=0", and the list then ends with "EI"
                // followed by "RM=1". Only RM gets the extra EI line.
                if (model.Communication.ProductInfo.HardwareType != DriveHardwareType.SimplIQ)
                {
                    foreach (string param in AdditionalParametersToUpload.SpecialParameters)
                    {
                        int index = parameters.FindIndex(x => x.StartsWith(param));
                        if (index != -1)
                        {
                            string[] values = parameters[index].Split('=');
                            if (values.Count() >= 2 && values[1].Trim() != "0")
                            {
                                parameters[index] = string.Format("{0}={1}", values[0], "0");
                                if (param == "RM")
                                    parameters.Add("EI");
                                parameters.Add(string.Format("{0}={1}", values[0], values[1]));
                            }
                        }
                    }
                }

                // Arguments are evaluated left to right, so the VR, SN[4], PAL, CRC and ID queries
                // are sent in that order, after all parameter queries.
                ParametersTxtWriter writer = new ParametersTxtWriter(model.StorePath, parameters, GetVersion(), GetSerialNumber(), GetPalVersion(), GetCRC(), GetID());
                
                writer.WriteParamrtersFile();
                // A failure to create the FoE XML ends the run as FAILED, with no final percent or
                // FINISHED status.
                if ((model.Settings as UploadTxtSettings).CreateFoEXml)
                {
                    if (!writer.WriteFoEParamrtersFile())
                    {
                        model.OperationStatus = OPERATION_STATUS.FAILED;
                        model.Description = LibraryErrorDescriptions.ErrorCreatingXml;
                        return;
                    }
                }
            }
            // Reached only when no early return occurred; the error flag records refusals that did
            // not stop the run.
            model.Percent = 100;
            if (error)
            {
                model.Description = LibraryErrorDescriptions.FinishedWithErrors;
            }
            else
            {
                model.Description = LibraryErrorDescriptions.Succeed;
            }
            model.OperationStatus = OPERATION_STATUS.FINISHED;
        }




        /// <summary>
        /// Estimates the number of queries the upload loops will send, applying the same Edit/View
        /// tests and filters, so that progress percentages are meaningful.
        /// </summary>
        private int CalcNumberOfParams(UploadTxtSettings settings)
        {
            int numberOfParams = 0;
            foreach (DriveParameterBase parameter in model.Communication.PersonalityModel.ParametersDictionary.Values)
            {
                if (parameter is DriveParameterModel)
                {
                    DriveParameterModel param = parameter as DriveParameterModel;
                    if (param.Edit && !IsParamFiltered(settings, param.ParameterName))
                    {
                        numberOfParams++;
                    }

                }
                else if (parameter is DriveStructureArray)
                {
                    if ((parameter as DriveStructureArray).DriveParameters == null)
                    {
                        continue;
                    }
                    foreach (DriveParameterModel param in (parameter as DriveStructureArray).DriveParameters.Values)
                    {
                        if (param.Edit && param.View && !IsParamFiltered(model.Settings as UploadTxtSettings, param.ParameterName))
                        {
                            numberOfParams++;
                        }
                    }
                }
                else if (parameter is DriveSimpleArray)
                {
                    DriveSimpleArray simpleArray = parameter as DriveSimpleArray;
                    if (simpleArray.View && simpleArray.Edit)
                    {
                        // Without filters, a visible, editable simple array counts every element
                        // except index 0.
                        if (settings.Filters == null)
                        {
                            numberOfParams += (parameter as DriveSimpleArray).Size-1;
                            continue;
                        }
                        // Here the filter name is upper-cased and compared with the array name as
                        // it is stored.
                        ParametersFilter filter = settings.Filters.Where(x => x.Name.ToUpper() == simpleArray.ParameterName).FirstOrDefault();
                        if (filter == null)
                        {
                            numberOfParams += (parameter as DriveSimpleArray).Size-1;
                            continue;
                        }
                        switch (filter.FilterType)
                        {
                            case ArrayFilterType.DoNotUpload:
                                break;
                            case ArrayFilterType.FullUpload:
                                numberOfParams += (parameter as DriveSimpleArray).Size-1;
                                break;
                            // The range is treated as inclusive. For example, Size 10 with
                            // FromIndex 2 and ToIndex 5 gives toIndex 6 and adds 4, for indices 2
                            // to 5.
                            case ArrayFilterType.PartialUpload:
                                int fromIndex = filter.FromIndex;
                                int toIndex = filter.ToIndex+1;
                                if(toIndex>simpleArray.Size)
                                    toIndex = simpleArray.Size-1;
                                if (fromIndex >= toIndex)
                                    break;
                                numberOfParams += toIndex - fromIndex;
                                break;
                        }
                    }
                }
            }
            if (model.Communication is DriveUSBCommunication || model.Communication is DriveIPCommunication)
            {
                numberOfParams += AdditionalParametersToUpload.USBAndUDPComParameters.Count;
            }

            return numberOfParams;
        }

        /// <summary>
        /// The percent is refreshed only on every tenth parameter. For example, parameter 30 of 120
        /// gives 25; the end of the run sets 100.
        /// </summary>
        private void IncreaseCounterAndReportProgress(int numberOfParams)
        {
            parametersRead++;
            if (parametersRead % 10 == 0)
            {
                model.Percent = (int)(((double)parametersRead / (double)numberOfParams) * 100);
            }
        }

        /// <summary>
        /// A filter is found by the first two characters of the name, case-insensitively; names
        /// shorter than two characters are never filtered. FullUpload and unknown filter types keep
        /// the parameter, and DoNotUpload drops it. PartialUpload drops it only when its index lies
        /// outside FromIndex..ToIndex inclusive. For example, with range 2..5, index 6 is dropped
        /// and index 5 is kept.
        /// </summary>
        private bool IsParamFiltered(UploadTxtSettings settings, string param, int index = -1)
        {
            if (settings.Filters == null)
            {
                return false;
            }
            if (param.Length < 2)
            {
                return false;
            }
            string paramName = param.Substring(0, 2);
            ParametersFilter filter = settings.Filters.Where(f => f.Name.ToLower() == paramName.ToLower()).FirstOrDefault();
            if (filter == null)
            {
                return false;
            }
            if (filter.FilterType == ArrayFilterType.FullUpload)
            {
                return false;
            }
            if (filter.FilterType == ArrayFilterType.DoNotUpload)
            {
                return true;
            }
            if (filter.FilterType != ArrayFilterType.PartialUpload)
            {
                return false;
            }
            int arrayIndex;
            // An index of -1 means the index has to be parsed from the brackets in the name; a
            // name without valid brackets or with a non-integer index is kept.
            if (index == -1)
            {
                int firstIndex = param.IndexOf('[');
                int lastIndex = param.IndexOf(']');

                if (firstIndex < 0 || lastIndex < 0 || firstIndex >= lastIndex)
                {
                    return false;
                }
                string indexInBrackets = param.Substring(firstIndex + 1, lastIndex - (firstIndex + 1));

                if (!Int32.TryParse(indexInBrackets, out arrayIndex))
                {
                    return false;
                }
            }
            else
            {
                arrayIndex = index;
            }
            if (arrayIndex < filter.FromIndex || arrayIndex > filter.ToIndex)
            {
                return true;
            }


            return false;
        }

        /// <summary>
        /// Wraps one query. A non-zero library error code counts as a link failure: it sets
        /// CommFailure, a FAILED status and a connection description, and reports IsConnectionError
        /// true. A drive refusal instead records a ParameterError and sets Description, raising its
        /// change notification, while the run status is left for the caller to decide.
        /// </summary>
        private bool SendCommand(string parameter, out string response, out bool IsConnectionError)
        {
            IDriveErrorObject errorCode;
            if (!model.Communication.SendCommandAnalyzeError(parameter, out response, out errorCode, Timeout))
            {
                if (errorCode.LibraryErrorCode != 0) //Communication error.
                {
                    model.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.ConnectionErrors);
                    model.CommFailure = true;
                    model.OperationStatus = OPERATION_STATUS.FAILED;
                    IsConnectionError = true;
                    return false;
                }
                FailedParameters.Add(new ParameterError(parameter, errorCode.ErrorCode, (errorCode as DriveErrorObject).GetRelevantDescription()));
                model.Description = string.Format(LibraryErrorDescriptions.ParameterFailedWithError, parameter, (errorCode as DriveErrorObject).GetRelevantDescription());
                IsConnectionError = false;
                return false;
            }
            IsConnectionError = false;
            return true;
        }

        /// <summary>
        /// SimplIQ reports 0 without a query. PlatDrive reads OJ.2060[0] and other hardware reads
        /// OV[52]. A failed query or a non-integer response also yields 0.
        /// </summary>
        private int GetCRC()
        {
            if (model.Communication.ProductInfo.HardwareType == DriveHardwareType.SimplIQ)
            {
                return 0;
            }
            IDriveErrorObject errorCode;
            string response;
            string crcParamName;
            if (model.Communication.ProductInfo.HardwareType == DriveHardwareType.PlatDrive)
            {
                crcParamName = "OJ.2060[0]";
            }
            else
            {
                crcParamName = "OV[52]";
            }
            if (!model.Communication.SendCommandAnalyzeError(crcParamName, out response, out errorCode, Timeout))
            {
                return 0;
            }
            int crc;
            if (!Int32.TryParse(response, out crc))
            {
                return 0;
            }
            return crc;
        }

        /// <summary>
        /// Uses the drive's VR response when it can; otherwise it falls back to the hardware type
        /// name, or "Unknown" for any other type.
        /// </summary>
        private string GetVersion()
        {
            IDriveErrorObject errorCode;
            string response;
            if (model.Communication.SendCommandAnalyzeError("VR", out response, out errorCode, Timeout))
            {
                return response;
            }

            switch (model.Communication.ProductInfo.HardwareType)
            {
                case DriveHardwareType.Gold:
                    return "Gold";
                case DriveHardwareType.SimplIQ:
                    return "SimplIQ";
                case DriveHardwareType.PlatDrive:
                    return "PlatDrive";

            }
            return "Unknown";
        }

        /// <summary>
        /// SimplIQ gives an empty string. On CAN, AA[29] is never sent because the ||
        /// short-circuits; otherwise it is tried first. If it is skipped or fails, VP is used, or
        /// VR[3] on PlatDrive, and if that also fails the result is empty.
        /// </summary>
        private string GetPalVersion()
        {
            if (model.Communication.ProductInfo.HardwareType == DriveHardwareType.SimplIQ)
            {
                return string.Empty;
            }
            IDriveErrorObject errorCode;
            string response;
            if (model.Communication is DriveCANCommunication||!model.Communication.SendCommandAnalyzeError("AA[29]", out response, out errorCode, Timeout))
            {
                string commandName="VP";
                if (model.Communication.ProductInfo.HardwareType == DriveHardwareType.PlatDrive)
                {
                    commandName="VR[3]";
                }
                if (!model.Communication.SendCommandAnalyzeError(commandName, out response, out errorCode, Timeout))
                {
                    return string.Empty;
                }
            }
            return response;
        }

        /// <summary>
        /// Returns the SN[4] response, or "0" when the query fails.
        /// </summary>
        private string GetSerialNumber()
        {
            
            IDriveErrorObject errorCode;
            string response;
            if (!model.Communication.SendCommandAnalyzeError("SN[4]", out response, out errorCode, Timeout))
            {
                return "0";
            }
            return response;
        }

        /// <summary>
        /// CAN connections read PP[13] and all others read AA[27]; a failed query gives "0".
        /// </summary>
        private string GetID()
        {

            IDriveErrorObject errorCode;
            string response;
            string commandToSend = "AA[27]";
            if (model.Communication is DriveCANCommunication)
            {
                commandToSend = "PP[13]";
            }
            if (!model.Communication.SendCommandAnalyzeError(commandToSend, out response, out errorCode, Timeout))
            {
                return "0";
            }
            return response;
        }


    }
}
