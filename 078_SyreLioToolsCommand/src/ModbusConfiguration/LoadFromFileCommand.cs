/*
 * Loads a Modbus map file chosen by the user into the tool model, trying a XAML-serialized map
 * first and, if that throws, rebuilding the map from an older table-based XML layout. Execute
 * drives the flow: dialog, load, fallback, then InitData to fill derived data, then it stores the
 * result per target and refreshes. LoadFromOldFormat walks named tables through AddData,
 * AddChildren and AddLongData, which share GetMemoryAddress to parse each row's address cell.
 * ModbusMapSchemaContext limits which types the XAML load may create. A load that fails both ways
 * leaves the tool model untouched and shows an error panel.
 */
using SyreLio.Controller.Action;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.WPF.TreeGrid;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action;
using SyreLio.Tools.Command.Properties;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.ModbusConfiguration;
using RegisterWraper = SyreLio.Tools.Model.ModbusConfiguration.RegisterWraper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using System.Xaml;
using System.Xml;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using SyreLio.Tools.Model.Properties;

namespace SyreLio.Tools.Command.ModbusConfiguration
{
    /// <summary>
    /// Command class for loading model from GMAS xml file.
    /// </summary>
    public class LoadFromFileCommand : ICommand
    {
        #region ICommand Membres

        /// <summary>
        /// Always returns true, so the command is enabled whatever the parameter.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // Any parameter that is not a ModbusConfigurationToolModel makes Execute do nothing.
            var model = parameter as ModbusConfigurationToolModel;

            if (model != null)
            {
                OpenFileDialog openDialog = new OpenFileDialog();
                openDialog.Filter = Properties.Resources.ModbusFileFilter;
                // The dialog opens at the stored load/save path, and a confirmed choice overwrites
                // that path with the full file name.
                openDialog.InitialDirectory = model.SettingsModel.LoadSavePath;

                if (openDialog.ShowDialog() == DialogResult.OK)
                {
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                    model.SettingsModel.LoadSavePath = openDialog.FileName;

                    // A selected target that is not a MaestroTargetModel gives null here, and the
                    // loaded map then goes to EmptyGmasModel further down.
                    var targetModel = model.SelectedTarget as MaestroTargetModel;

                    // This instance is what the old-format reader fills if the XAML load fails,
                    // since modelFromFile is reassigned only after a successful load.
                    var modelFromFile = new ModbusConfigurationGmasModel(targetModel);

                    try
                    {
                        // Holds the first instance so its Target can be cleared once the XAML
                        // result replaces it.
                        var temp = modelFromFile;

                        // The restricted schema context makes any type outside the allowed set
                        // unresolvable, so such a file ends in the catch block and the old-format
                        // reader is tried.
                        using (XamlXmlReader r = new XamlXmlReader(openDialog.FileName, new ModbusMapSchemaContext()))
                        {
                            var loaded = XamlServices.Load(r) as ModbusConfigurationGmasModel;

                            if (loaded == null)
                            {
                                // A file that deserializes to another root type is treated like a
                                // parse failure, so the old-format path gets a chance.
                                throw new InvalidDataException();
                            }

                            modelFromFile = loaded;
                        }

                        // Drops the unused first instance's link to the target now that the loaded
                        // one replaces it.
                        temp.Target = null;
                    }
                    catch
                    {
                        try
                        {
                            // Any exception here, for example a missing Tables element, falls into
                            // the inner catch and ends the command with an error message.
                            LoadFromOldFormat(openDialog.FileName, modelFromFile);
                        }
                        catch
                        {
                            MessagePanel.ShowErrorMessagePanel(
                                Properties.Resources.LoadFailed, Properties.Resources.LoadFailedMessage,
                                System.Windows.Forms.MessageBoxButtons.OK);

                            // Clears the cursor override before returning, as the success path
                            // does further down.
                            modelFromFile.Target = null;
                            Mouse.OverrideCursor = null;
                            return;
                        }
                    }

                    // Marked edited because the loaded map differs from what the target currently
                    // holds.
                    modelFromFile.Edited = true;
                    modelFromFile.Target = targetModel;

                    // Runs after Target is set, so InitData works on the model that will be
                    // stored.
                    InitData(modelFromFile);

                    Mouse.OverrideCursor = null;

                    if (targetModel != null)
                    {
                        // A map already stored for this target is detached from it before being
                        // replaced in the dictionary.
                        if (model.GmasModels.ContainsKey(targetModel))
                        {
                            model.GmasModels[targetModel].Target = null;
                        }

                        model.GmasModels[targetModel] = modelFromFile;
                    }
                    else
                    {
                        model.EmptyGmasModel = modelFromFile;
                    }

                    // Reselecting the same target, then setting NeedRefresh, makes the tool show
                    // the newly stored map.
                    model.ChangeSelectedTarget(targetModel);
                    model.NeedRefresh = true;
                }
            }
        }

        /// <summary>
        /// Finds the header for each data type in model.Data and prepares its children: prefix
        /// data, DataType and Region, and for the register-based types entries in model.Registers.
        /// Every top-level item must be a ModbusHeaderDataUnit, or the cast in each lambda yields
        /// null and throws. Holding registers are handled first, so model.Registers already holds
        /// them when the float and long passes hand that same collection to InitRegistersSubData.
        /// </summary>
        public static void InitData(ModbusConfigurationGmasModel model)
        {
            var coil = model.Data.FirstOrDefault(item => (item as ModbusHeaderDataUnit).DataType == GmasDataType.HoldingRegister);

            if (coil != null)
            {
                // Every child must be a ShortDataUnit, or the foreach cast throws.
                foreach (ShortDataUnit item in coil.Children)
                {
                    GetDataAction.InitPrefixData(Model.Properties.Resources.Register_Prefix, item.Adress, item);
                    // Each holding register is keyed by its address and starts with CountInUse set
                    // to 1.
                    model.Registers.Add(item.Adress, new RegisterWraper(item.Inner) { CountInUse = 1 });
                    item.DataType = GmasDataType.HoldingRegister;
                    item.Region = 4;
                }
            }

            var inputReg = model.Data.FirstOrDefault(item => (item as ModbusHeaderDataUnit).DataType == GmasDataType.Float);
            if (inputReg != null)
            {
                foreach (FloatDataUnit item in inputReg.Children)
                {

                    GetDataAction.InitPrefixData(Model.Properties.Resources.Float_prefix, item.Adress, item);
                    // Passes 4 and the item's IsSwapped flag along with the shared register
                    // collection. Region 4 is used by all three register-based types.
                    GetDataAction.InitRegistersSubData(model.Registers, 4, item.Adress, item, item.IsSwapped);
                    item.DataType = GmasDataType.Float;
                    item.Region = 4;
                }
            }

            var holding = model.Data.FirstOrDefault(item => (item as ModbusHeaderDataUnit).DataType == GmasDataType.Long);
            if (holding != null)
            {
                foreach (LongDataUnit item in holding.Children)
                {
                    GetDataAction.InitPrefixData(Model.Properties.Resources.Long_Prefix, item.Adress, item);
                    // The file's own register list is captured before InitRegistersSubData, so its
                    // first two aliases and expansion states can be copied onto Children[0] and
                    // Children[1]. Both lists need at least two entries, or the indexing throws.
                    var reg = item.Registers;
                    GetDataAction.InitRegistersSubData(model.Registers, 4, item.Adress, item, item.IsSwapped);
                    ((item.Children[0] as DataUnit<short>).Alias) = (reg[0] as DataUnit<short>).Alias;
                    ((item.Children[1] as DataUnit<short>).Alias) = (reg[1] as DataUnit<short>).Alias;
                    ((item.Children[0] as DataUnit<short>).IsExpanded) = (reg[0] as DataUnit<short>).IsExpanded;
                    ((item.Children[1] as DataUnit<short>).IsExpanded) = (reg[1] as DataUnit<short>).IsExpanded;
                    item.DataType = GmasDataType.Long;
                    item.Region = 4;
                }
            }

            // Coils use Region 1 and inputs Region 0, unlike the value 4 used by the register
            // types.
            var discreteInput = model.Data.FirstOrDefault(item => (item as ModbusHeaderDataUnit).DataType == GmasDataType.Coil);
            if (discreteInput != null)
            {
                foreach (BitDataUnit item in discreteInput.Children)
                {
                    GetDataAction.InitPrefixData(Model.Properties.Resources.Coil, item.Adress, item);
                    item.DataType = GmasDataType.Coil;
                    item.Region = 1;
                }
            }

            var input = model.Data.FirstOrDefault(item => (item as ModbusHeaderDataUnit).DataType == GmasDataType.Input);
            if (input != null)
            {
                foreach (BitDataUnit item in input.Children)
                {
                    GetDataAction.InitPrefixData(Model.Properties.Resources.Input_Prefix, item.Adress, item);
                    item.DataType = GmasDataType.Input;
                    item.Region = 0;
                }
            }
        }

        /// <summary>
        /// Loading from old version xml
        /// </summary>
        public static void LoadFromOldFormat(string fileName, ModbusConfigurationGmasModel model)
        {
            XElement el;
            // DTDs are parsed, but with no XmlResolver no external resource is fetched while
            // reading.
            using (XmlReader reader = XmlReader.Create(fileName, new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null }))
            {
                el = XElement.Load(reader);
            }
            // The root must have a Tables child; otherwise el becomes null and the next line
            // throws, and Execute reports the load as failed.
            el = el.Element("Tables");

            var lst = el.Elements("Table");

            // Each table is optional: AddData and AddLongData add a header only when a Table with
            // the matching name exists, compared without regard to case.
            AddData<BitDataUnit, byte>(model, lst, Properties.Resources.Coils_TableName,
                                       GmasDataType.Coil, Properties.Resources.Coil_Header,
                                       Properties.Resources.Coils_Name);
            AddData<BitDataUnit, byte>(model, lst, Properties.Resources.Input_TableName,
                                       GmasDataType.Input, Properties.Resources.Input_Header,
                                       Properties.Resources.Input_Name);
            AddData<ShortDataUnit, short>(model, lst, Properties.Resources.Register_TableName,
                                          GmasDataType.HoldingRegister, Properties.Resources.Register_Header,
                                          Properties.Resources.Register_Name);
            AddData<FloatDataUnit, float>(model, lst, Properties.Resources.Float_TableName,
                                          GmasDataType.Float, Properties.Resources.Float_Header,
                                          Properties.Resources.Float_Name);
            AddLongData(model, lst, Properties.Resources.Long_TableName,
                                          Properties.Resources.Long_Header,
                                          Properties.Resources.Long_Name);
        }

        /// <summary>
        /// Resolves only the types a saved Modbus map names: the model's own, the lists that hold
        /// them and the XAML language's, so a file can create no other type.
        /// </summary>
        internal class ModbusMapSchemaContext : XamlSchemaContext
        {
            /// <summary>
            /// Types in the XAML language namespace pass unchanged. Any other resolved type passes
            /// only if its generic definition or plain type comes from the model's assembly or is
            /// List&lt;&gt; or RangeObservableCollection&lt;&gt;. Returning null leaves the name
            /// unresolved, so XamlServices.Load fails.
            /// </summary>
            protected override XamlType GetXamlType(string xamlNamespace, string name, params XamlType[] typeArguments)
            {
                XamlType type = base.GetXamlType(xamlNamespace, name, typeArguments);
                if (type == null || type.UnderlyingType == null || xamlNamespace == XamlLanguage.Xaml2006Namespace)
                    return type;
                Type clrType = type.UnderlyingType.IsGenericType ? type.UnderlyingType.GetGenericTypeDefinition() : type.UnderlyingType;
                return clrType.Assembly == typeof(ModbusConfigurationGmasModel).Assembly || clrType == typeof(List<>)
                    || clrType == typeof(RangeObservableCollection<>) ? type : null;
            }
        }

        /// <summary>
        /// Accepts text like "Abc[3] 0:00012": letters or spaces, a bracketed number, a space, one
        /// digit, a colon and exactly five digits. With name "abc", the split gives "Abc[3] 0" and
        /// "00012". Dropping the last character leaves "Abc[3] ", cutting at '[' leaves "Abc",
        /// which matches ignoring case, and the address becomes 12. Returns false, with address 0,
        /// on a pattern or name mismatch.
        /// </summary>
        internal static bool GetMemoryAddress(string addressString, string name, out int address)
        {
            address = 0;

            Regex reference = new Regex(@"^[A-Za-z ]+\[[0-9]+\] [0-9]:[0-9][0-9][0-9][0-9][0-9]$", RegexOptions.None);

            string safeContent = addressString.Trim();

            Match match = reference.Match(safeContent);

            if (!match.Success)
            {
                return false;
            }

            string[] resultAll = safeContent.Split(':');

            // Removes the single digit before the colon. The cut at '[' also drops the bracketed
            // part and the trailing space.
            resultAll[0] = resultAll[0].Substring(0, resultAll[0].Length - 1);
            int position = resultAll[0].IndexOf('[');
            resultAll[0] = resultAll[0].Substring(0, position);

            if (resultAll[0].ToUpper() != name.ToUpper())
            {
                return false;
            }

            var result = int.TryParse(resultAll[1], out address);

            return result;
        }

        private static void AddData<T, InT>(ModbusConfigurationGmasModel model, IEnumerable<XElement> lst,
            string typeName, GmasDataType dataType, string header, string oldTypeName)
            where T : DataUnit<InT>, new()
        {
            // Each Table element must carry a name attribute, or this lookup throws.
            var typeEl = lst.FirstOrDefault(el => el.Attribute("name").Value.ToUpper() == typeName.ToUpper());

            if (typeEl != null)
            {
                var coilheader = new ModbusHeaderDataUnit(dataType)
                {
                    Name = header,
                    Children = new RangeObservableCollection<IModbusDataUnit>()
                };

                // The header is added even when no row yields a child, so an existing table always
                // shows up in the model.
                model.Data.Add(coilheader);
                AddChildren<T, InT>(dataType, oldTypeName, typeEl, coilheader);
            }
        }

        private static void AddChildren<T, InT>(GmasDataType dataType, string oldTypeName,
            XElement coils, ModbusHeaderDataUnit coilheader)
            where T : DataUnit<InT>, new()
        {
            var coilsEl = coils.Element("Cells");

            // Cells are grouped by row_num, and each group becomes one data unit. Column 1 must
            // hold the address text and column 4 the alias; First throws if either is missing.
            var coilsGroupedByRows = coilsEl.Elements().GroupBy(el => el.Attribute("row_num").Value);

            foreach (var row in coilsGroupedByRows)
            {
                var dataUnit = new T();
                dataUnit.DataType = dataType;

                var adressEl = row.First(el => el.Attribute("column_num").Value == "1");
                int adress;

                // Rows whose address does not parse, or that name another type, are skipped
                // without error.
                if (GetMemoryAddress(adressEl.Attribute("value").Value, oldTypeName, out adress))
                {
                    dataUnit.Adress = adress;

                    var aliasEl = row.First(el => el.Attribute("column_num").Value == "4");
                    dataUnit.Alias = aliasEl.Attribute("value").Value;

                    coilheader.Children.Add(dataUnit);
                }
            }
        }

        /// <summary>
        /// Builds a long value's register list from its subtable, one ShortDataUnit per row group.
        /// Addresses run upward from the long's address in the order the rows first appear: start
        /// 100 with three rows gives 100, 101 and 102.
        /// </summary>
        private static void AddRegisterChildren(XElement tableElement, LongDataUnit dataUnit, int startAdress)
        {
            var rowsElement = tableElement.Element("Cells");

            var groupedByRows = rowsElement.Elements().GroupBy(el => el.Attribute("row_num").Value);

            var lst = new List<DataUnit<short>>();

            int i = 0;
            foreach (var row in groupedByRows)
            {
                var shortDataUnit = new ShortDataUnit();
                shortDataUnit.DataType = GmasDataType.HoldingRegister;
                shortDataUnit.Adress = startAdress + i++;

                var aliasEl = row.First(el => el.Attribute("column_num").Value == "4");
                shortDataUnit.Alias = aliasEl.Attribute("value").Value;
                lst.Add(shortDataUnit);
            }

            dataUnit.Registers = lst;
        }

        private static void AddLongData(ModbusConfigurationGmasModel model, IEnumerable<XElement> lst,
          string typeName, string header, string oldTypeName)
        {

            // Like AddData, but each row also points through the Rows section to a subtable that
            // lists its registers.
            var typeEl = lst.FirstOrDefault(el => el.Attribute("name").Value.ToUpper() == typeName.ToUpper());
            if (typeEl != null)
            {
                var holdingHeader = new ModbusHeaderDataUnit(GmasDataType.Long)
                {
                    Name = header,
                    Children = new RangeObservableCollection<IModbusDataUnit>()
                };

                model.Data.Add(holdingHeader);

                var tableElement = typeEl.Element("Cells");

                var groupedByRows = tableElement.Elements().GroupBy(el => el.Attribute("row_num").Value);

                var rowsElement = typeEl.Element("Rows");

                IEnumerable<XElement> rowslst = rowsElement.Elements();
                foreach (var item in groupedByRows)
                {
                    // Finds the Rows entry whose num equals this row's key, then the Table whose
                    // name equals that entry's subtable attribute. This name match is
                    // case-sensitive, unlike the table lookups above, and it runs before the
                    // address check, so even rows that get skipped need a matching Rows entry.
                    var table = lst.FirstOrDefault(el => el.Attribute("name").Value == rowslst.FirstOrDefault(rowel => rowel.Attribute("num").Value == item.Key).Attribute("subtable").Value);
                    var dataUnit = new LongDataUnit();
                    dataUnit.DataType = GmasDataType.Long;
                    var adressEl = item.First(el => el.Attribute("column_num").Value == "1");

                    int adress;
                    if (GetMemoryAddress(adressEl.Attribute("value").Value, oldTypeName, out adress))
                    {
                        dataUnit.Adress = adress;

                        var aliasEl = item.First(el => el.Attribute("column_num").Value == "4");
                        dataUnit.Alias = aliasEl.Attribute("value").Value;

                        holdingHeader.Children.Add(dataUnit);
                        // The subtable must exist; a null table would make AddRegisterChildren
                        // throw and fail the whole load.
                        AddRegisterChildren(table, dataUnit, adress);
                    }
                }
            }
        }
        #endregion
    }
}
