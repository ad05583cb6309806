/*
 * Loads and saves the status monitor grid of a StatusMonitorToolModel as XML, with a root Vectors
 * element holding one Vector element per row. LoadStatusMonitorFile parses the file and detaches
 * the grid events. It then hands the document to ExtractGridRows, which either replaces the grid
 * (Open) or writes rows from the index the model chooses (append). SaveStatusMonitorToFile builds
 * the same structure through ToXml and writes it to disk. ExtractGridRows reads back the element
 * names that ToXml writes, and gauge elements appear only for rows that show a gauge, so both
 * sides must change together.
 */
using System;
using System.Text;
using SyreLio.Tools.Model;
using System.Xml;
using SyreLio.Core.UI.WPF.LoadScriptDialog;
using System.Windows.Controls;
using SyreLio.Core.Base.Strings;
using Common.Logging;

namespace SyreLio.Tools.Action.CustomCommands
{
    public static class CustomCommandsUtils
    {
        #region Fields (1) 

        /// <summary>
        /// Logger used for failures while saving.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(CustomCommandsUtils));

        #endregion Fields 

        #region Methods (3) 

        // Public Methods (1) 

        public static void LoadStatusMonitorFile(string path, StatusMonitorToolModel toolModel, LoadScriptDialogAction loadAction)
        {
            XmlTextReader reader = new XmlTextReader(path);
            // DTD processing is prohibited, so a file with a DOCTYPE is rejected rather than
            // expanded.
            reader.DtdProcessing = DtdProcessing.Prohibit;
            XmlDocument xmldocument = new XmlDocument();
            xmldocument.Load(reader);
            // The reader is closed before the grid is touched, because the document is fully in
            // memory at this point.
            reader.Close();
            // Grid events stay detached for the whole rebuild and are reattached afterwards, so
            // handlers do not run for each replaced or added row.
            toolModel.UnregisterGridEvents();
            ExtractGridRows(xmldocument, loadAction, toolModel);
            toolModel.RegisterGridEvents();
        }

        // Private Methods (2) 

        private static void ExtractGridRows(XmlDocument xmldocument, LoadScriptDialogAction loadAction, StatusMonitorToolModel toolModel)
        {
            // Position of the next row to write: it starts at 0 for Open and at the model's append
            // index otherwise, and moves on by one per Vector element.
            int statusRowIndex = 0;
            if (loadAction == LoadScriptDialogAction.Open)
            {
                toolModel.StatusMonitorGrid.Clear();
            }
            else // an Append case
            {
                // find an index to start appending at
                statusRowIndex = toolModel.FindIndexToAppend();
            }

            // A document without a root Vectors element leaves the grid as the Open or append
            // preparation left it, so Open on such a file just empties the grid.
            XmlNode vectorNode = xmldocument.SelectSingleNode("Vectors");
            if (vectorNode != null)
            {
                XmlNodeList vectorNodeList = vectorNode.SelectNodes("Vector");
                if (vectorNodeList != null)
                {
                    
                    foreach (XmlNode vectorItem in vectorNodeList)
                    {
                        string vectorName = string.Empty;
                        string unitName = string.Empty;
                        string targetName = string.Empty;
                        bool pinned = false;
                        bool showGauge = false;
                        // Defaults for a file without gauge data: the limits span the whole double
                        // range, and each border starts at the default limit, not at a limit read
                        // from the file. So an UpperRedBorder missing from the file stays
                        // double.MaxValue even when GaugeUpperLimit is present.
                        double lowerLimit = double.MinValue;
                        double upperLimit = double.MaxValue;
                        double upperRedLimit = upperLimit;
                        double upperYellowLimit = upperLimit;
                        double lowerRedLimit = lowerLimit;
                        double lowerYellowLimit = lowerLimit;
                        bool showLowerLimits = false;
                        bool showUpperLimits = false;

                        // Each child element is optional, and a missing one keeps the default set
                        // above.
                        XmlNode vectorNameNode = vectorItem.SelectSingleNode("VectorName");
                        if (vectorNameNode != null)
                        {
                            vectorName = vectorNameNode.InnerText;
                        }

                        XmlNode unitNameNode = vectorItem.SelectSingleNode("UnitName");
                        if (unitNameNode != null)
                        {
                            unitName = unitNameNode.InnerText;
                        }

                        XmlNode targetNameNode = vectorItem.SelectSingleNode("TargetName");
                        if (targetNameNode != null)
                        {
                            targetName = targetNameNode.InnerText;
                        }

                        XmlNode pinnedNode = vectorItem.SelectSingleNode("Pinned");
                        if (pinnedNode != null)
                        {
                            // The success flag returned by TryParseBool is not checked.
                            StringHelper.TryParseBool(pinnedNode.InnerText, out pinned);
                        }

                        XmlNode showGaugeNode = vectorItem.SelectSingleNode("ShowGauge");
                        if (showGaugeNode != null)
                        {
                            StringHelper.TryParseBool(showGaugeNode.InnerText, out showGauge);

                        }
                        // Gauge limits, borders and their show flags are read only when ShowGauge
                        // is true; for other rows they are skipped even if present.
                        if (showGauge)
                        {

                            XmlNode lowerLimitNode = vectorItem.SelectSingleNode("GaugeLowerLimit");
                            if (lowerLimitNode != null)
                            {
                                lowerLimit = Convert.ToDouble(lowerLimitNode.InnerText);
                            }

                            XmlNode upperLimitNode = vectorItem.SelectSingleNode("GaugeUpperLimit");
                            if (upperLimitNode != null)
                            {
                                upperLimit = Convert.ToDouble(upperLimitNode.InnerText);

                            }

                            XmlNode showLowerLimitsNode = vectorItem.SelectSingleNode("ShowLowerLimits");
                            if (showLowerLimitsNode != null)
                            {
                                StringHelper.TryParseBool(showLowerLimitsNode.InnerText, out showLowerLimits);
                            }

                            XmlNode lowerRedLimitNode = vectorItem.SelectSingleNode("LowerRedBorder");
                            if (lowerRedLimitNode != null)
                            {
                                lowerRedLimit = Convert.ToDouble(lowerRedLimitNode.InnerText);
                            }

                            XmlNode lowerYellowLimitNode = vectorItem.SelectSingleNode("LowerYellowBorder");
                            if (lowerYellowLimitNode != null)
                            {
                                lowerYellowLimit = Convert.ToDouble(lowerYellowLimitNode.InnerText);
                            }
                            
                            XmlNode showUpperLimitsNode = vectorItem.SelectSingleNode("ShowUpperLimits");
                            if (showUpperLimitsNode != null)
                            {
                                StringHelper.TryParseBool(showUpperLimitsNode.InnerText, out showUpperLimits);
                            }

                            XmlNode upperRedLimitNode = vectorItem.SelectSingleNode("UpperRedBorder");
                            if (upperRedLimitNode != null)
                            {
                                upperRedLimit = Convert.ToDouble(upperRedLimitNode.InnerText);
                            }

                            XmlNode upperYellowLimitNode = vectorItem.SelectSingleNode("UpperYellowBorder");
                            if (upperYellowLimitNode != null)
                            {
                                upperYellowLimit = Convert.ToDouble(upperYellowLimitNode.InnerText);
                            }
                        }

                        // A new row object is built for every Vector, even when it replaces an
                        // existing row.
                        StatusMonitorGridRow row = new StatusMonitorGridRow(toolModel);
                        row.Pinned = pinned;
                        row.TargetName = targetName;
                        row.Signal = vectorName;
                        // Both Signal and SingalText receive the vector name, and Description
                        // holds the unit name.
                        row.SingalText = vectorName;
                        row.Description = unitName;
                        row.ShowGauge = showGauge;
                        if (showGauge)
                        {
                            // A gauge view model with range 0 to 100 is created only if the row
                            // has none; all its limit values are then overwritten from the file or
                            // the defaults.
                            if (row.GaugeVM == null)
                            {
                                row.GaugeVM = new Core.UI.WPF.LinearGaugeViewModel(0, 100);
                            }
                            row.GaugeVM.LowerLimit = lowerLimit;
                            row.GaugeVM.UpperLimit = upperLimit;
                            row.GaugeVM.ShowLowerLimits = showLowerLimits;
                            row.GaugeVM.LowerRedBorder = lowerRedLimit;
                            row.GaugeVM.LowerYellowBorder = lowerYellowLimit;
                            row.GaugeVM.ShowUpperLimits = showUpperLimits;
                            row.GaugeVM.UpperRedBorder = upperRedLimit;
                            row.GaugeVM.UpperYellowBorder = upperYellowLimit;
                        }
                        // Rows already at the position are replaced, and the grid grows only past
                        // its end. Example: with a grid of 5 rows, an append index of 3 and a file
                        // with 4 vectors, rows 3 and 4 are replaced and two rows are added, giving
                        // 7.
                        if (toolModel.StatusMonitorGrid.Count > statusRowIndex)
                        {
                            toolModel.StatusMonitorGrid[statusRowIndex] = row;
                        }
                        else
                        {
                            toolModel.StatusMonitorGrid.Add(row);
                        }
                        statusRowIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the grid as UTF-16 indented XML. Any exception is logged and rethrown to the
        /// caller. On failure the writer is not closed.
        /// </summary>
        public static void SaveStatusMonitorToFile(string path, StatusMonitorToolModel toolModel)
        {
            try
            {
                // Opening the writer on path creates the file, replacing any existing one.
                XmlTextWriter textWriter = new XmlTextWriter(path, Encoding.Unicode);
                textWriter.Formatting = Formatting.Indented;
                XmlDocument xmldocument = new XmlDocument();
                XmlNode generatedNode = xmldocument.CreateNode(XmlNodeType.XmlDeclaration, string.Empty, string.Empty);
                XmlNode vectorNode = ToXml(xmldocument, toolModel);
                // The declaration node is appended before the Vectors root so it is written first.
                xmldocument.AppendChild(generatedNode);
                xmldocument.AppendChild(vectorNode);
                xmldocument.WriteTo(textWriter);
                textWriter.Flush();
                textWriter.Close();
            }
            catch(Exception ex)
            {

                // The log entry includes the path, and the bare throw keeps the original stack
                // trace.
                log.Error(String.Format("Exception while trying to save status monitor scripts - path {0}",path),ex);
                throw;
            }

        }

        /// <summary>
        /// Builds a detached Vectors element with one Vector child per kept grid row, in grid
        /// order; the caller attaches it to the document.
        /// </summary>
        private static XmlNode ToXml(XmlDocument xmldocument, StatusMonitorToolModel toolModel)
        {
            XmlNode generatedNode = xmldocument.CreateNode(XmlNodeType.Element, "Vectors", string.Empty);
            foreach (StatusMonitorGridRow row in toolModel.StatusMonitorGrid)
            {
                // Rows whose Signal equals NotationConventions.None or whose TargetName equals
                // NotationConventions.NoneAstr are left out of the file.
                if (row.Signal == NotationConventions.None || row.TargetName == NotationConventions.NoneAstr) continue;
                XmlNode spmGridNode = xmldocument.CreateNode(XmlNodeType.Element, "Vector", string.Empty);
                XmlNode propertyNameNode = xmldocument.CreateNode(XmlNodeType.Element, "VectorName", string.Empty);
                propertyNameNode.InnerText = row.Signal;
                spmGridNode.AppendChild(propertyNameNode);
                XmlNode unitNameNode = xmldocument.CreateNode(XmlNodeType.Element, "UnitName", string.Empty);
                unitNameNode.InnerText = row.Description;
                spmGridNode.AppendChild(unitNameNode);
                XmlNode targetNameNode = xmldocument.CreateNode(XmlNodeType.Element, "TargetName", string.Empty);
                targetNameNode.InnerText = row.TargetName;
                spmGridNode.AppendChild(targetNameNode);
                XmlNode pinnedNode = xmldocument.CreateNode(XmlNodeType.Element, "Pinned", string.Empty);
                // Booleans and numbers are turned into text by StringHelper.ToString.
                pinnedNode.InnerText = StringHelper.ToString(row.Pinned);
                spmGridNode.AppendChild(pinnedNode);
                XmlNode showGaugeNode = xmldocument.CreateNode(XmlNodeType.Element, "ShowGauge", string.Empty);
                showGaugeNode.InnerText = StringHelper.ToString(row.ShowGauge);
                spmGridNode.AppendChild(showGaugeNode);
                // Gauge elements are written only when the row shows a gauge and has a view model.
                // A row with ShowGauge true but no view model is saved without them, and on
                // loading it gets the default limits.
                if (row.ShowGauge&& row.GaugeVM!=null)
                {
                    XmlNode gaugeLowerLimitNode = xmldocument.CreateNode(XmlNodeType.Element, "GaugeLowerLimit", string.Empty);
                    gaugeLowerLimitNode.InnerText = StringHelper.ToString(row.GaugeVM.LowerLimit);
                    spmGridNode.AppendChild(gaugeLowerLimitNode);

                    XmlNode gaugeUpperLimitNode = xmldocument.CreateNode(XmlNodeType.Element, "GaugeUpperLimit", string.Empty);
                    gaugeUpperLimitNode.InnerText = StringHelper.ToString(row.GaugeVM.UpperLimit);
                    spmGridNode.AppendChild(gaugeUpperLimitNode);

                    XmlNode showLowerLimitsNode = xmldocument.CreateNode(XmlNodeType.Element, "ShowLowerLimits", string.Empty);
                    showLowerLimitsNode.InnerText = StringHelper.ToString(row.GaugeVM.ShowLowerLimits);
                    spmGridNode.AppendChild(showLowerLimitsNode);

                    XmlNode lowerRedLimitNode = xmldocument.CreateNode(XmlNodeType.Element, "LowerRedBorder", string.Empty);
                    lowerRedLimitNode.InnerText = StringHelper.ToString(row.GaugeVM.LowerRedBorder);
                    spmGridNode.AppendChild(lowerRedLimitNode);

                    XmlNode lowerYellowLimitNode = xmldocument.CreateNode(XmlNodeType.Element, "LowerYellowBorder", string.Empty);
                    lowerYellowLimitNode.InnerText = StringHelper.ToString(row.GaugeVM.LowerYellowBorder);
                    spmGridNode.AppendChild(lowerYellowLimitNode);

                    XmlNode showUpperLimitsNode = xmldocument.CreateNode(XmlNodeType.Element, "ShowUpperLimits", string.Empty);
                    showUpperLimitsNode.InnerText = StringHelper.ToString(row.GaugeVM.ShowUpperLimits);
                    spmGridNode.AppendChild(showUpperLimitsNode);

                    XmlNode upperRedLimitNode = xmldocument.CreateNode(XmlNodeType.Element, "UpperRedBorder", string.Empty);
                    upperRedLimitNode.InnerText = StringHelper.ToString(row.GaugeVM.UpperRedBorder);
                    spmGridNode.AppendChild(upperRedLimitNode);

                    XmlNode upperYellowLimitNode = xmldocument.CreateNode(XmlNodeType.Element, "UpperYellowBorder", string.Empty);
                    upperYellowLimitNode.InnerText = StringHelper.ToString(row.GaugeVM.UpperYellowBorder);
                    spmGridNode.AppendChild(upperYellowLimitNode);
                }
                generatedNode.AppendChild(spmGridNode);
            }
            return generatedNode;
        }

        #endregion Methods 
    }
}
