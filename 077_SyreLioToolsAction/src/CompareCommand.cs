/*
 * Compares two text parameter files line by line and publishes the result on a
 * ParametersComparisonModel. Execute validates both paths against the selected extension and
 * checks that the files exist, then parses each file into a key-to-line dictionary through
 * GetFileParameters and AddPair. It then pairs entries by key and marks changed or one-sided
 * entries. Any failed check shows an error panel and clears both result properties before
 * returning. The full result is kept in ComparisonResult, and the filtered view is kept in
 * ComparationDisplay.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Tools.Action.Properties;
using SyreLio.Tools.Model;

namespace SyreLio.Tools.Action
{
    public class CompareCommand : IActionBaseExt<ParametersComparisonModel>
    {
        /// <summary>
        /// Used only to record per-line parsing exceptions, which are logged and skipped.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof (CompareCommand));

        #region Implementation of IActionBase

        public void Execute(ParametersComparisonModel param)
        {
            var comparisonResult = new List<Compare>();

            // If either path is null or empty, nothing is validated and the previous results stay
            // on the model.
            if (!string.IsNullOrEmpty(param.LeftFileLocation) && !string.IsNullOrEmpty(param.RightFileLocation))
            {
                // SelectedFileType goes through the same extension extraction as the paths, so the
                // comparison below is between lowercased extensions that include the leading dot.
                var selectedFileType = FileType(param.SelectedFileType);

                var leftFileType = FileType(param.LeftFileLocation);

                if (leftFileType != selectedFileType)
                {
                    MessagePanel.ShowErrorMessagePanel(Resource.InvalidFileFormatHeader,
                        string.Format(Resource.InvalidFileFormat, param.LeftFileLocation),
                        MessageBoxButtons.OK);

                    ClearComparison(param);
                    return;
                }


                if (selectedFileType != FileType(param.RightFileLocation))
                {
                    MessagePanel.ShowErrorMessagePanel(Resource.InvalidFileFormatHeader,
                        string.Format(Resource.InvalidFileFormat, param.RightFileLocation),
                        MessageBoxButtons.OK);

                    ClearComparison(param);
                    return;
                }


                if (!File.Exists(param.LeftFileLocation))
                {
                    MessagePanel.ShowErrorMessagePanel(Resource.FileDoesntExistsHeader,
                        string.Format(Resource.FileDoesntExists, param.LeftFileLocation),
                        MessageBoxButtons.OK);
                    ClearComparison(param);

                    return;
                }


                if (!File.Exists(param.RightFileLocation))
                {
                    MessagePanel.ShowErrorMessagePanel(Resource.FileDoesntExistsHeader,
                        string.Format(Resource.FileDoesntExists, param.RightFileLocation),
                        MessageBoxButtons.OK);

                    ClearComparison(param);
                    return;
                }


                Dictionary<string, string> leftParametersList;

                // Failures in opening or reading the file surface here, because GetFileParameters
                // only catches errors raised while handling a single line.
                try
                {
                    leftParametersList = GetFileParameters(param.LeftFileLocation);
                }
                catch
                {
                    MessagePanel.ShowErrorMessagePanel(Resource.InvalidFileFormatHeader,
                        string.Format(Resource.InvalidFile, param.LeftFileLocation),
                        MessageBoxButtons.OK);

                    ClearComparison(param);

                    return;
                }

                Dictionary<string, string> rightParametersList;

                try
                {
                    rightParametersList = GetFileParameters(param.RightFileLocation);
                }
                catch
                {
                    MessagePanel.ShowErrorMessagePanel(Resource.InvalidFileFormatHeader,
                        string.Format(Resource.InvalidFile, param.RightFileLocation),
                        MessageBoxButtons.OK);
                    ClearComparison(param);

                    return;
                }

                foreach (var keyValuePair in leftParametersList)
                {
                    var comparison = new Compare
                    {
                        Left = keyValuePair.Value
                    };

                    // Keys that match are removed from the right dictionary. Whatever remains
                    // after this loop exists only in the right file.
                    if (rightParametersList.ContainsKey(keyValuePair.Key))
                    {
                        comparison.Right = rightParametersList[keyValuePair.Key];
                        // Values are whole source lines, so any difference in spacing or in the
                        // separator also counts as Modified.
                        if (comparison.Left != comparison.Right)
                        {
                            comparison.Different = Difference.Modified;
                        }
                        rightParametersList.Remove(keyValuePair.Key);
                    }
                    else
                    {
                        comparison.Different = Difference.Missing;
                    }

                    comparisonResult.Add(comparison);
                }
                // Right-only entries have no Left value and are flagged Missing, like left-only
                // entries.
                foreach (var keyValuePair in rightParametersList)
                {
                    comparisonResult.Add(new Compare
                    {
                        Right = keyValuePair.Value,
                        Different = Difference.Missing
                    });
                }

                param.ComparisonResult = comparisonResult;
                // DifferenceTypeDisplay is used as a bit mask, so an entry is shown only when its
                // Different value shares at least one bit with it.
                param.ComparationDisplay = new ObservableCollection<Compare>(comparisonResult.Where(compare => (compare.Different & param.DifferenceTypeDisplay) != 0).ToList());
            }
        }

        /// <summary>
        /// Nulling ComparisonResult also stops FilterCommand from rebuilding a display from stale
        /// data.
        /// </summary>
        private static void ClearComparison(ParametersComparisonModel param)
        {
            param.ComparisonResult = null;
            param.ComparationDisplay = null;
        }

        #endregion

        /// <summary>
        /// Returns the lowercased text from the last dot to the end, or null when there is no dot.
        /// For example, "Conf.INI" gives ".ini". The dot is found in the whole string, not only in
        /// the file name part.
        /// </summary>
        private string FileType(string fileName)
        {
            var dotIndex = fileName.LastIndexOf('.');

            if (dotIndex != -1)
            {
                var extension = fileName.Substring(fileName.LastIndexOf('.'));

                if (!string.IsNullOrWhiteSpace(extension))
                {
                    return extension.ToLower();
                }
            }
            return null;
        }

        /// <summary>
        /// Each non-empty line becomes one entry. The key is the text before the first '=' or ':',
        /// or the whole line when neither appears. The value is the entire original line.
        /// </summary>
        private static Dictionary<string, string> GetFileParameters(string fileLecation)
        {
            var parametersList = new Dictionary<string, string>();

            using (var reader = new StreamReader(fileLecation))
            {
                string line;

                while ((line = reader.ReadLine()) != null)
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(line))
                        {
                            var splittedLine = line.Split(new[] {'=', ':'});

                            // Keys are not trimmed, so "a = 1" has key "a " and will not pair with
                            // "a=1".
                            AddPair(parametersList, line, splittedLine[0]);
                        }
                    }
                    catch (Exception exception)
                    {
                        log.Error(exception.ToString());
                    }
                }
            }
            return parametersList;
        }

        /// <summary>
        /// Duplicate keys get '~' appended until a free key is found. For example, three lines
        /// "x=1", "x=2" and "x=3" are stored under "x", "x~" and "x~~". Repeated keys therefore
        /// pair up by their order of appearance in each file.
        /// </summary>
        private static void AddPair(Dictionary<string, string> parametersList, string line, string key)
        {
            if (!parametersList.ContainsKey(key))
            {
                parametersList.Add(key, line);
            }
            else
            {
                AddPair(parametersList, line, key + "~");
            }
        }

        #region Implementation of IActionBase

        /// <summary>
        /// The parameterless overload does nothing; all work needs the model.
        /// </summary>
        public void Execute()
        {
        }

        #endregion
    }
}
