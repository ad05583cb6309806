/*
 * Downloads a parameter text file to a drive, one command at a time. DoWork reads every line
 * through ParametersTxtReader, skips lines the settings exclude, and sends the rest with
 * SendCommandAnalyzeError. Accepted commands and rejected ones are gathered in lists kept on the
 * shared model, and status, percent and description are reported through that model.
 * IsParameterInPersonality decides whether a line names a parameter, or an in-range array entry,
 * that the loaded personality knows. When SaveToFlash is set, SV and then LD are sent after the
 * loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraleLix.Common.EASComponents;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using DraleLix.Drive.EASComponents.Personality;
using DraleLix.Drive.EASComponents.Properties;

namespace DraleLix.Drive.EASComponents
{
    internal class DownloadParamsTxtWorker : Worker
    {
        /// <summary>
        /// Timeout passed to each per-line SendCommandAnalyzeError call; the SV and LD calls pass
        /// the same 2000 as a literal.
        /// </summary>
        private readonly int TIME_OUT = 2000;
        /// <summary>
        /// Assigned at the start of DoWork; the two list properties read through it, so they can
        /// only be used once DoWork has set it.
        /// </summary>
        private ParametersUploadDownloadModel model;
        /// <summary>
        /// Created on first use and stored on the model, so the caller sees, in file order, each
        /// command the drive accepted.
        /// </summary>
        private List<string> Parameters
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
        /// Created lazily in the same way; it holds one ParameterError per command the drive
        /// refused.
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
        protected override void DoWork(IUploadDownloadModel uploadDownloadModel)
        {
            this.model = uploadDownloadModel as ParametersUploadDownloadModel;
            model.ParametersRead = 0;

            bool error = false;
            DownloadTxtSettings settings = model.Settings as DownloadTxtSettings;

            model.OperationStatus = OPERATION_STATUS.STARTED;
            ParametersTxtReader txtReader;
            try
            {
                // Any exception from the reader ends the run as FAILED with the exception message,
                // before any command is sent.
                txtReader = new ParametersTxtReader(model.StorePath);
            }
            catch (Exception ex)
            {
                error = true;
                model.ChangeDescriptionWithoutEvent(ex.Message);
                model.OperationStatus = OPERATION_STATUS.FAILED;
                return;
            }
            model.ParametersCount = txtReader.Parameters.Count;

            model.Percent = 2;
            int readCount = 0;
            foreach (string command in txtReader.Parameters)
            {
                // Counted before the skip checks so that skipped lines still advance progress; a
                // skipped line bypasses the percent update below, and the next sent line catches
                // up.
                readCount++;

                if (model.cancelProcess)
                {
                    model.OperationStatus = OPERATION_STATUS.CANCELED;
                    return;
                }
                // With DoNotReatin, any line whose first two letters are PP or AA, in either case,
                // is left unsent; for example "pp[3]=1".
                if (settings.RetainCommunicationParams == DownloadComTxtParamsType.DoNotReatin && (command.ToUpper().StartsWith("PP")||command.ToUpper().StartsWith("AA")))
                {
                    continue;
                }
                // Personality filtering applies only when a personality model is loaded; without
                // one, every line that passed the check above is sent.
                if (model.Communication.PersonalityModel != null && settings.FilterParametersByPersonality && !IsParameterInPersonality(model.Communication.PersonalityModel, command))
                {
                    continue;
                }


                string response;
                IDriveErrorObject errorCode;
                if (!model.Communication.SendCommandAnalyzeError(command, out response, out errorCode, TIME_OUT))
                {
                    // A non-zero library code means the link itself failed, so the whole download
                    // stops at once, whatever StopOnError says.
                    if (errorCode.LibraryErrorCode != 0) //Communication error.
                    {
                        error = true;
                        model.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.CommunicationFailure);
                        model.CommFailure = true;
                        model.OperationStatus = OPERATION_STATUS.FAILED;
                        return;
                    }
                    // Here the drive refused this one command. It is recorded and the status is
                    // marked FAILED, but the loop goes on unless StopOnError is set.
                    string description = (errorCode as DriveErrorObject).GetRelevantDescription();
                    FailedParameters.Add(new ParameterError(command, errorCode.ErrorCode, description));
                    error = true;
                    model.ChangeDescriptionWithoutEvent(string.Format(LibraryErrorDescriptions.ParameterFailedWithError, command, description));
                    model.OperationStatus = OPERATION_STATUS.FAILED;
                    if (settings.StopOnError)
                    {
                        return;
                    }
                }
                else
                {
                    Parameters.Add(command);
                }
                // Progress in the loop spans 0 to 90. For example, 45 of 100 lines gives
                // (45/100)*90 = 40.5, which is cast to 40.
                model.Percent = (int)(((double)readCount / (double)txtReader.Parameters.Count) * 90);
            }

            // SV is sent first and then LD, and LD is sent even when SV fails; each failure marks
            // the run as having errors without returning.
            if (settings.SaveToFlash)
            {
                model.Description = LibraryErrorDescriptions.SavingParametersToFlash;
                IDriveErrorObject errorCode;
                string response;
                if (!model.Communication.SendCommandAnalyzeError("SV", out response, out errorCode, 2000))
                {
                    error = true;
                    model.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.FailedSavingParametersToFlashError+(errorCode as DriveErrorObject).GetRelevantDescription());
                    model.OperationStatus = OPERATION_STATUS.FAILED;
                }
                if (!model.Communication.SendCommandAnalyzeError("LD", out response, out errorCode, 2000))
                {
                    error = true;
                    model.ChangeDescriptionWithoutEvent(LibraryErrorDescriptions.FailedLoadingParametersAfterSaveError + (errorCode as DriveErrorObject).GetRelevantDescription());
                    model.OperationStatus = OPERATION_STATUS.FAILED;
                }
            }

            model.Percent = 100;
            // Every path that does not return early reaches this point, so the status ends as
            // FINISHED even after FAILED was set inside the loop; the error flag chooses the
            // description.
            model.ChangeDescriptionWithoutEvent(error ? LibraryErrorDescriptions.FinishedWithErrors : LibraryErrorDescriptions.Succeed);
            model.OperationStatus = OPERATION_STATUS.FINISHED;
        }

        /// <summary>
        /// Splitting on '=', '[' and ']' turns "XY=5" into [XY, 5] and "AB[3]=7" into [AB, 3, "",
        /// 7]. parts[0] must be a key in the personality dictionary.
        /// </summary>
        private bool IsParameterInPersonality(DrivePersonalityModel personalityModel, string command)
        {
            string[] parts = command.Split(new char[]{'=','[',']'});
            if (parts.Length == 0)
            {
                return false;
            }
            if (!personalityModel.ParametersDictionary.ContainsKey(parts[0]))
            {
                return false;
            }

            DriveParameterBase currentParameter = (DriveParameterBase)personalityModel.ParametersDictionary[parts[0]];

            if (currentParameter is DriveParameterModel)
            {
                // A plain parameter must yield exactly two parts, so an indexed form such as
                // "XY[1]=5" (four parts) is rejected.
                return parts.Length == 2;
            }

            if (currentParameter is DriveSimpleArray)
            {
                if (parts.Length < 3)
                {
                    return false;
                }
                int index;
                if (!int.TryParse(parts[1], out index))
                {
                    return false;
                }

                // The array entry is accepted only when its index is below Size; for example, with
                // Size 4, "AB[3]=7" passes and "AB[4]=7" does not.
                return (currentParameter as DriveSimpleArray).Size > index;
            }

            if (currentParameter is DriveStructureArray)
            {
                if (parts.Length < 3)
                {
                    return false;
                }
                int index;
                if (!int.TryParse(parts[1], out index))
                {
                    return false;
                }
                return (currentParameter as DriveStructureArray).Size > index;
            }
            // Any other parameter kind in the dictionary is treated as not being in the
            // personality.
            return false;
        }
    }
}
