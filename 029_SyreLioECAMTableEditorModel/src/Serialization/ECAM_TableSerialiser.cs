/*
 * Writes one ECAM table to a tab-separated text file and reads such a file back into a sheet. The
 * file is a block of "name<tab>value" header lines followed by one line per row between "ECAM data
 * start" and "ECAM data end". Save formats each row through GetDataValue. Load first picks or
 * creates the target sheet and table, asking the user only for user-started loads. It then scans
 * the file once, taking the fixed-gap flag from its header line. GetDataFromLine turns each data
 * line into a uniform master/slave/style text row, and all rows are handed to the table's data
 * model together.
 */
using System;
using System.IO;
using System.Text;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.ECAMTableEditor.Model.Data;
using SyreLio.ECAMTableEditor.Model.Properties;
using SyreLio.ECAMTableEditor.Model.TableSettings;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using Common.Logging;
using System.Windows.Forms;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;

namespace SyreLio.ECAMTableEditor.Model.Serialization
{
    public class ECAM_TableSerialiser : SerializerBase, IECAMSerializer
    {
        private static readonly ILog log = LogManager.GetLogger(typeof (ECAM_TableSerialiser));

        /// <summary>
        /// Header line layout: name, tab, value, newline; for example "ECAM num of pts\t12\n".
        /// </summary>
        private string _format = "{0}\t{1}\n";
        private string _format1 = "{0}\n";
        /// <summary>
        /// Row layouts. The _0 variants serve row 0, which has no curve-style column. The fixGap
        /// variants skip argument 0, so the master position is not written. The values arrive as
        /// strings already formatted with six decimals in the invariant culture.
        /// </summary>
        private string _format3_0 = "\t{0:F6}\t{1:F6}\n";
        private string _format3 = "\t{0:F6}\t{1:F6}\t{2}\n";
        private string _format3_0_fixGap = "\t{1:F6}\n";
        private string _format3_fixGap = "\t{1:F6}\t{2}\n";
        /// <summary>
        /// Tokens may be split by tabs or spaces; repeated separators give empty tokens, which
        /// GetDataFromLine skips.
        /// </summary>
        private static char[] _seperators = new char[] {'\t', ' '};

        

        /// <summary>
        /// Only the selected table is written; the other tables in the model have no place in this
        /// text format.
        /// </summary>
        public override bool Save(string path, ECAMMultiTablesModel multiTables)
        {
            log.Info(SerializationUtils.GetSaveStringInfo(path));
            return Save(path, multiTables.SelectedTable);
        }

        public bool Save(string path, ECAMTableModel tableModel)
        {
            log.Info(SerializationUtils.GetSaveStringInfo(path));
            bool result = false;
            try
            {
                StringBuilder sb = new StringBuilder();
                int numOfPoints = GetNumberOfPoints(tableModel);
                sb.AppendFormat(_format, "ECAM mode", 6);
                sb.AppendFormat(_format, "ECAM dimension", 1);
                sb.AppendFormat(_format, "ECAM num of pts", numOfPoints);
                sb.AppendFormat(_format, "ECAM cyclic", 0);
                sb.AppendFormat(_format, "ECAM pos absolute", 1);
                // The fixed-gap line comes before the data start marker. Load relies on this
                // order: it sets the gap flag while scanning and then uses that flag to interpret
                // every later data line.
                var fixGap = GetFixGap(tableModel);
                sb.AppendFormat(_format, "ECAM fixed gap", fixGap);
                sb.AppendFormat(_format1, "ECAM data start");
                for (int i=0; i < numOfPoints; i++)
                {
                    
                    // Each row string already ends in a newline, so rows are appended back to
                    // back.
                    object point = GetDataValue(tableModel, i);
                    sb.Append(point.ToString());
                }
                
                sb.AppendFormat(_format1, "ECAM data end");
                File.WriteAllText(path, sb.ToString());
                result = true;
            }
            catch (Exception ex)
            {
                // Any failure, including a write error, is shown as a file error through the error
                // dispatching service and reported as false rather than thrown.
                result = false;
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.FileError, true, "SaveFile", ex.Message);
            }
            return result;

        }



        /// <summary>
        /// Returns true after a load that succeeds; a failed load logs its exception and returns
        /// false.
        /// </summary>
        public override bool Load(string path, ECAMMainModel mainModel, TargetModel target)
        {
            log.Info(SerializationUtils.GetLoadStringInfo(path, target));
            try
            {
                List<string> dataForTable = new List<string>();
                bool append = false;
                DialogResult res = DialogResult.Yes;
                // Only a user-started load can ask; otherwise res stays Yes and a new sheet is
                // created.
                if (UserAction)
                {
                    // The question appears only when a sheet is open and its name does not end in
                    // ".cam" in any case. With no current sheet, the load goes straight to a new
                    // sheet.
                    if (mainModel.CurrentSheetModel != null && !mainModel.CurrentSheetModel.Name.EndsWith(".cam", StringComparison.InvariantCultureIgnoreCase))
                    {
                        DialogButtonModel[] buttons = new DialogButtonModel[]
                        {
                            new DialogButtonModel(Resource1.SeparateButtonText, DialogResult.Yes, true, false, false),
                            new DialogButtonModel(Resource1.AppendButtonText, DialogResult.No, true, true, true),
                        };
                        res = MessagePanel.ShowQuestionMessagePanel(Resource1.QuestionDialogTitle, Resource1.AppendOrSeparateQuestion, buttons);
                    }
                    else
                    {
                        res = DialogResult.Yes;
                    }
                }
                // Yes, whether from the separate button or by default, creates a new sheet. append
                // then becomes true, which picks the table number below and triggers FinishLoad at
                // the end.
                if (res == DialogResult.Yes)
                {
                    mainModel.CreateNewSheet();
                    append = true;
                }
                ECAMTableModel table = null;
                if (table == null)
                {
                    int tableCount;
                    tableCount = mainModel.CurrentSheetModel.TableCount;
                    // After a new sheet the table is requested by the current count, otherwise by
                    // count + 1. For example, appending to a sheet with 2 tables requests number
                    // 3.
                    table = mainModel.CurrentSheetModel.GetTableByNumber(append ? tableCount : tableCount + 1);
                    if (string.IsNullOrEmpty(table.Name))
                    {
                        table.Name = Resource1.DefaultFileTitle + "1";
                    }

                }
                bool dataBegins = false;

                // Non-GMAS settings end the load with false before the file is opened, though a
                // new sheet may already have been created.
                if (!(table.Settings is GMASECAMTableSettings gmasTableSettings))
                    return false;

                using (StreamReader sr = new StreamReader(path))
                {
                    while (sr.Peek() >= 0)
                    {
                        string line = sr.ReadLine();
                        // This check runs on every line, inside the data block or not. A missing
                        // or unparsable value leaves 0, giving a variable gap; any other integer
                        // makes the gap fixed.
                        if (line.StartsWith("ECAM fixed gap"))
                        {
                            string fixGapStr = line.Substring("ECAM fixed gap".Length).Trim();
                            int isExizted = 0;
                            int.TryParse(fixGapStr, out isExizted);
                            gmasTableSettings.IsMasterGapFixed = !(isExizted == 0);
                        }
                        // Lines other than the fixed gap are ignored outside a start/end pair;
                        // reading continues after the end marker.
                        if (dataBegins)
                        {
                            if (line.StartsWith("ECAM data end"))
                            {
                                dataBegins = false;
                                continue;
                            }

                            // The current row count serves as the row index, which sets master
                            // positions when the gap is fixed.
                            string dataLine = GetDataFromLine(line, table, dataForTable.Count());
                            dataForTable.Add(dataLine);
                        }
                        else if (line.StartsWith("ECAM data start"))
                        {
                            dataBegins = true;
                            continue;
                        }

                    }

                    if (table != null && table.DataModel != null)
                    {
                        // store  row data 
                        table.DataModel.AddRowsWithData(table.Settings, dataForTable.ToArray(), -1, true);
                        table.DataModel.FixRowsIndexCount();
                        // clear the undo stack after a legit ECAM table load from EASII
                        if (table.DataModel.UndoModel != null)
                        {
                            table.DataModel.UndoModel.ClearUndoStack();
                        }
                    }
                    if (append)
                    {
                        FinishLoad(mainModel, path, null, false);
                    }

                }
                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
            return false;
        }

        /// <summary>
        /// Builds "\t{master}\t{slave}\t{style}" from one data line. With a variable gap the tokens
        /// are master, slave and style. With a fixed gap the first token is the slave, and the
        /// master is rowIndex times ECAMTableSettings.DefaultMasterGapValue. Example, fixed gap,
        /// rowIndex 2, line "\t1.500000\t3": slave is 1.5, style is 3, and master is 2 ×
        /// DefaultMasterGapValue.
        /// </summary>
        private static string GetDataFromLine(string line, ECAMTableModel table, int rowIndex)
        {
            GMASECAMTableSettings settings = table.Settings as GMASECAMTableSettings;
            double point1 = double.NaN;
            double point2 = double.NaN;
            int representation = 0;
            string[] words = line.Split(_seperators);
            foreach (string word in words)
            {
                if (!string.IsNullOrWhiteSpace(word))
                {
                    // A token that fails to parse sets the value to 0, not NaN, so the next token
                    // still moves on to the slave.
                    if (double.IsNaN(point1) && !settings.IsMasterGapFixed)
                    {
                        double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out point1);
                    }
                    else if (double.IsNaN(point2))
                    {
                        double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out point2);
                    }
                    else
                    {
                        // Every token after the slave lands here, so the last one wins; row 0
                        // carries no style and keeps 0.
                        int.TryParse(word, out representation);
                    }
                }
            }
            // A missing slave token leaves "NaN" in the output. Numbers are turned back into text
            // with the current culture, not the invariant one used to parse them.
            string dataLine = string.Format("\t{0}\t{1}\t{2}", settings.IsMasterGapFixed ? (rowIndex * ECAMTableSettings.DefaultMasterGapValue).ToString() : point1.ToString(), point2.ToString(), representation.ToString());
            return dataLine;
        }

        private static int GetNumberOfPoints(ECAMTableModel tableModel)
        {
            
            return tableModel.DataModel.TableRows.Count;
        }

        /// <summary>
        /// Returns one text row ending in a newline, or null when the row or settings are not the
        /// GMAS types. Example, variable gap: row 1 with master 16, slave -2.5 and style 3 gives
        /// "\t16.000000\t-2.500000\t3\n". With a fixed gap the same row gives "\t-2.500000\t3\n".
        /// </summary>
        protected override object GetDataValue(ECAMTableModel table, int i)
        {
            GMASECAMTableRowModel row = table.DataModel.TableRows[i] as GMASECAMTableRowModel;
            GMASECAMTableSettings settings = table.Settings as GMASECAMTableSettings;
            string dataLine = null;
            if (row != null && settings != null)
            {
                if (!settings.IsMasterGapFixed)
                {
                    if (i == 0)
                    {
                        dataLine = string.Format(_format3_0, row.MasterPos.Position.ToString("F6", CultureInfo.InvariantCulture), row.SlavePos.ToString("F6", CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        dataLine = string.Format(_format3, row.MasterPos.Position.ToString("F6", CultureInfo.InvariantCulture), row.SlavePos.ToString("F6", CultureInfo.InvariantCulture), (int) row.CurveStyle);
                    }
                }
                else
                {
                    if (i == 0)
                    {
                        dataLine = string.Format(_format3_0_fixGap, row.MasterPos.Position.ToString("F6", CultureInfo.InvariantCulture), row.SlavePos.ToString("F6", CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        dataLine = string.Format(_format3_fixGap, row.MasterPos.Position.ToString("F6", CultureInfo.InvariantCulture), row.SlavePos.ToString("F6", CultureInfo.InvariantCulture), (int) row.CurveStyle);
                    }
                }
            }
            return dataLine;
        }
    }
}
