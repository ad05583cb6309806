/*
 * Shows the add-data dialog for the selected device and turns its result into rows under a header
 * for each data type: bits for coils and inputs, one register per row for holding registers, and
 * two-register items for floats and longs. Each add path first finds or creates the header, then
 * asks PrepareInsertionRange where the new rows go and whether overlapping rows may be
 * overwritten, then builds the rows and inserts them as one range. Holding registers and 32-bit
 * items share register objects through the device's Registers dictionary, which counts the rows
 * using each address. Data edits run under thisLock, and a pulse on thisTimeLock then wakes a
 * waiting thread.
 */
using SyreLio.Controller.Action;
using SyreLio.Core.UI.WPF.TreeGrid;
using SyreLio.Core.UI;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Tools.Action.ModbusConfiguration;
using SyreLio.Tools.Action.Properties;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.ModbusConfiguration;
using SyreLio.Tools.Model.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using View = SyreLio.Tools.Action.ModbusConfiguration;

namespace SyreLio.Tools.Action
{
    public class GetDataAction : IActionBaseExt<ModbusConfigurationToolModel>
    {
        public void Execute(ModbusConfigurationToolModel param)
        {
            // The dialog's view model holds the model's own AddModbusDataModel object, and the add
            // calls below read their arguments from that same object after the dialog closes.
            View.AddData view = new View.AddData();
            AddModbusViewModel viewModel = new AddModbusViewModel();

            AddModbusDataModel aModel = param.AddModbusDataModel;
            viewModel.Model = aModel;
           
            view.DataContext = viewModel;
            // The owner is set through native handles: the floating tool window when floating,
            // otherwise the main window. When floating with no tool window, the dialog gets no
            // owner.
            if (param.IsFloating)
            {
                if (param.FloatingToolWindow != null)
                {
                    System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(view);
                    helper.Owner = new System.Windows.Interop.WindowInteropHelper(param.FloatingToolWindow).Handle;
                }
            }
            else
            {
                System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(view);
                helper.Owner = new System.Windows.Interop.WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
            }

            // ShowDialog returns a nullable bool; a null or false result means nothing is added,
            // flagged or saved.
            if (view.ShowDialog().GetValueOrDefault())
            {
                // Avoid read
                param.SelectedGmas.Edited = true;
                // All changes to headers and rows happen while holding thisLock.
                lock (param.thisLock)
                {
                    // Region numbers and prefixes differ by type; floats and longs take two
                    // addresses per item, the other types one.
                    switch (viewModel.Model.DataType)
                    {
                        case GmasDataType.Float:
                            Add32BitData<FloatDataUnit, float>(param, aModel.Count, Resource.Float_Header, 4, Resources.Float_prefix, aModel.Alias, GmasDataType.Float, aModel.StartAddress, aModel.IsSwapped);
                            break;
                        case GmasDataType.Long:
                            Add32BitData<LongDataUnit, int>(param, aModel.Count, Resource.Long_Header, 4, Resources.Long_Prefix, aModel.Alias, GmasDataType.Long, aModel.StartAddress, aModel.IsSwapped);
                            break;
                        case GmasDataType.HoldingRegister:
                            AddRegisterData(param, aModel.Count, Resource.Register_Header, 4, Resources.Register_Prefix, aModel.Alias, GmasDataType.HoldingRegister, aModel.StartAddress);
                            break;
                        case GmasDataType.Coil:
                            AddBitData(param, aModel.Count, Resource.Coil_Header, 1, Resources.Coil, aModel.Alias, GmasDataType.Coil, aModel.StartAddress);
                            break;
                        case GmasDataType.Input:
                            AddBitData(param, aModel.Count, Resource.Input_Header, 0, Resources.Input_Prefix, aModel.Alias, GmasDataType.Input, aModel.StartAddress);
                            break;
                    }
                }

                // Notify Thread to read the selected data
                param.NeedRefresh = true;

                // Monitor.Pulse must be called while owning thisTimeLock, otherwise it throws
                // SynchronizationLockException; it wakes one thread waiting on that lock.
                lock (param.thisTimeLock)
                {
                    Monitor.Pulse(param.thisTimeLock);
                }
                
                // Saving comes last, after the new rows are in place.
                param.Save();
            }
        }

        /// <summary>
        /// Add bit data: Coil, Input
        /// </summary>
        /// <param name="param"></param>
        /// <param name="count"></param>
        /// <param name="name"></param>
        /// <param name="region"></param>
        /// <param name="prefix"></param>
        /// <param name="alias"></param>
        /// <param name="datatType"></param>
        /// <param name="startAddress"></param>
        private void AddBitData(ModbusConfigurationToolModel param, int count, string name, int region, string prefix, string alias, GmasDataType datatType, int startAddress)
        {
            // Bit rows use no shared register; each gets its own address counting up from
            // startAddress, so start 5 and count 3 give addresses 5, 6 and 7 with aliases alias5,
            // alias6 and alias7.
            List<IModbusDataUnit> aNewValues = new List<IModbusDataUnit>();

            HeaderDataUnit aHeader = GetHeader(param, name, datatType);

            bool add = false;

            // Only existing children that are DataUnit<byte> take part in the overlap search; the
            // as-cast skips any other child.
            int insertPosition = PrepareInsertionRange<byte>(param, count, startAddress, aHeader, 1, out add);

            // add is false when the user refused to overwrite overlapping rows; then nothing
            // changes apart from a header GetHeader may just have created.
            if (add)
            {
                // Add new items
                for (int i = 0; i < count; i++)
                {
                    BitDataUnit aItem = new BitDataUnit()
                    {
                        Alias = alias + (i + startAddress),
                        Adress = (i + startAddress),
                        Region = region,
                        DataType = datatType
                    };
                    InitPrefixData(prefix, i + startAddress, aItem);
                    aNewValues.Add(aItem);
                }

                // Try to append new values, insert if required to that position
                ((aHeader.Children as RangeObservableCollection<IModbusDataUnit>)).AddRange(insertPosition, aNewValues);
            }
        }

        /// <summary>
        /// Find the header of an existing type or add a new one
        /// </summary>
        /// <param name="param"></param>
        /// <param name="name"></param>
        /// <param name="datatType"></param>
        /// <returns></returns>
        private HeaderDataUnit GetHeader(ModbusConfigurationToolModel param, string name, GmasDataType datatType)
        {
            // Scans Data in order for the first ModbusHeaderDataUnit of the requested type,
            // skipping other entries. If none exists, a new header with an empty
            // RangeObservableCollection is appended, the collection type the add methods cast
            // Children to.
            ModbusHeaderDataUnit aHeader = null;

            foreach (IChildrenContainer aValue in param.SelectedGmas.Data)
            {
                ModbusHeaderDataUnit aModbusHeader = aValue as ModbusHeaderDataUnit;
                if (aModbusHeader != null && aModbusHeader.DataType == datatType)
                {
                    aHeader = aModbusHeader;
                    break;
                }
            }

            if (aHeader == null)
            {
                // Add new
                aHeader = new ModbusHeaderDataUnit(datatType);
                aHeader.Name = name;
                aHeader.Children = new RangeObservableCollection<IModbusDataUnit>();
                param.SelectedGmas.Data.Add(aHeader);
            }
            return aHeader;
        }

        /// <summary>
        /// 16-bit data
        /// </summary>
        /// <param name="param"></param>
        /// <param name="count"></param>
        /// <param name="name"></param>
        /// <param name="region"></param>
        /// <param name="prefix"></param>
        /// <param name="alias"></param>
        /// <param name="datatType"></param>
        /// <param name="startAdress"></param>
        private void AddRegisterData(ModbusConfigurationToolModel param, int count, string name, int region, string prefix, string alias, GmasDataType datatType, int startAdress)
        {
            // Each row wraps the register object GetRegister returns for its address, so it shares
            // that object with any other row at the same address and raises its use count by one.
            HeaderDataUnit aHeader = GetHeader(param, name, datatType);

            bool add = false;

            int insertPosition = PrepareInsertionRange<short>(param, count, startAdress, aHeader, 1, out add);

            if (add)
            {
                List<IModbusDataUnit> aNewValues = new List<IModbusDataUnit>();

                for (int i = 0; i < count; i++)
                {

                    int aAdress = startAdress + i;
                    InnerDataUnit<short> register = GetRegister(param.SelectedGmas.Registers, aAdress);
                    
                    ShortDataUnit aItem = new ShortDataUnit(register)
                    {
                        Alias = alias + aAdress,
                        Adress = (aAdress),
                        Region = region,
                        DataType = datatType
                    };
                    InitPrefixData(prefix, aAdress, aItem);
                    aNewValues.Add(aItem);
                }

                // Try to append new values, insert if required to that position
                ((aHeader.Children as RangeObservableCollection<IModbusDataUnit>)).AddRange(insertPosition, aNewValues);
            }

        }

        /// <summary>
        /// Init prefix of DataUnit
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="prefix"></param>
        /// <param name="adress"></param>
        /// <param name="shortData"></param>
        public static void InitPrefixData<T>(string prefix, int adress, DataUnit<T> shortData)
        {
            // ChildAlias joins prefix and address with no separator, so prefix X and address 12
            // give X12; TypeName keeps the bare prefix.
            shortData.ChildAlias = prefix + adress;
            shortData.TypeName = prefix;
        }

        /// <summary>
        /// Find possitions for inseting data in existing type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="param"></param>
        /// <param name="itemsCount"></param>
        /// <param name="startAdress"></param>
        /// <param name="header"></param>
        /// <param name="itemSpace">Number of addresses taken by each item</param>
        /// <param name="add">Return true, will return true if value new value can be inserted</param>
        /// <returns> Position of insertion</returns>
        private static int PrepareInsertionRange<T>(ModbusConfigurationToolModel param, int itemsCount, int startAdress, HeaderDataUnit header, int itemSpace, out bool add)
        {
            // Returns the child index where new rows go. It first looks for the first DataUnit<T>
            // child passing the address test against startAdress; with none, new rows go at the
            // end. Otherwise it looks on for the first child at or beyond startAdress + itemsCount
            // * itemSpace, and every child between the two indices is treated as overlapping the
            // new range.
            add = true;
            int? firstIndex = null;
            // Find item
            for (int i = 0; i < header.Children.Count; i++)
            {
                DataUnit<T> aValue = header.Children[i] as DataUnit<T>;
                if (aValue != null && (aValue.Adress + 1 % itemSpace) >= startAdress)
                {
                    firstIndex = i;
                    break;
                }
            }

            if (!firstIndex.HasValue)
            {
                // Nothing found insert to end
                firstIndex = header.Children.Count;
            }
            else
            {
                // check lasIndex
                int lastIndex = header.Children.Count;
                // Example with floats (itemSpace 2), start 10 and count 3: the end bound is 16, so
                // rows at 10, 12 and 14 fall in the span and a row at 16 ends it.
                for (int i = firstIndex.Value; i < lastIndex; i++)
                {
                    DataUnit<T> aValue = header.Children[i] as DataUnit<T>;
                    if (aValue != null && aValue.Adress >= startAdress + (itemsCount * itemSpace))
                    {
                        lastIndex = i;
                        break;
                    }
                }


                // An empty span means no overlap and add stays true. A non-empty span asks the
                // user: Yes removes the span, No sets add to false and leaves the rows as they
                // are.
                if (lastIndex - firstIndex.Value > 0)
                {
                    if ( MessagePanel.ShowQuestionMessagePanel(Resource.OverrideData, Resource.OvverideDataMessage, MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        RangeObservableCollection<IModbusDataUnit> aCollection = header.Children as RangeObservableCollection<IModbusDataUnit>;

                        // Value handlers of the rows' sub containers are detached before the rows
                        // are removed.
                        for (int i = firstIndex.Value; i < lastIndex; i++)
                        {
                            if (aCollection[i].SubContainer != null)
                            {
                                aCollection[i].SubContainer.RemoveValueChangedHandler();
                            }
                        }

                        // If override, remove
                        aCollection.RemoveRange(firstIndex.Value, lastIndex - firstIndex.Value);

                        // sync Adresses
                        Dictionary<int, RegisterWraper> aDictionary = param.SelectedGmas.Registers;
                        // ToList takes a snapshot of the matches so the loop does not enumerate
                        // the dictionary it removes from; only entries whose CountInUse is zero
                        // are dropped.
                        foreach (KeyValuePair<int, RegisterWraper> pair in aDictionary.Where(pair => pair.Value.CountInUse == 0).ToList())
                        {
                            param.SelectedGmas.Registers.Remove(pair.Key);
                        }
                    }
                    else
                    {
                        // Cancel
                        add = false;
                    }
                }
            }
            // When the user declines, an index is still returned, but the callers skip inserting
            // because add is false.
            return firstIndex.Value;
        }

        /// <summary>
        /// Get or crate new register in dictionary
        /// </summary>
        /// <param name="registers"></param>
        /// <param name="adress"></param>
        /// <returns></returns>
        private static InnerDataUnit<short> GetRegister(Dictionary<int, RegisterWraper> registers, int adress)
        {
            // An existing address reuses its wrapper and increments CountInUse; a new address gets
            // a fresh register with a count of 1. Two rows at address 7 thus share one
            // InnerDataUnit<short> with CountInUse 2.
            InnerDataUnit<short> aRetVal;

            if (registers.ContainsKey(adress))
            {
                RegisterWraper aWraper = registers[adress];
                aWraper.CountInUse = aWraper.CountInUse + 1;
                aRetVal = aWraper.Register;
            }
            else
            {
                aRetVal = new InnerDataUnit<short>();
                registers.Add(adress, new RegisterWraper(aRetVal) { CountInUse = 1 });
            }

            return aRetVal;
        }
        /// <summary>
        /// Add 32bit data
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="InT"></typeparam>
        /// <param name="param"></param>
        /// <param name="count"></param>
        /// <param name="name"></param>
        /// <param name="region"></param>
        /// <param name="prefix"></param>
        /// <param name="alias"></param>
        /// <param name="datatType"></param>
        private void Add32BitData<T, InT>(ModbusConfigurationToolModel param, int count, string name, int region, string prefix, string alias, GmasDataType datatType, int startAdress, bool isSwapped) where T : DataUnit<InT>, ISwapData, new()
        {
            // Each 32-bit item covers two consecutive addresses and gets two 16-bit child rows
            // from InitRegistersSubData, which draw on the same shared register dictionary as
            // holding register rows.
            HeaderDataUnit aHeader = GetHeader(param, name, datatType);

            bool add = false;

            int insertPosition = PrepareInsertionRange<InT>(param, count, startAdress, aHeader, 2, out add);

            if (add)
            {
                List<IModbusDataUnit> aNewValues = new List<IModbusDataUnit>();

                // Add new items
                for (int i = 0; i < count; i++)
                {
                    // Items step by two addresses: start 10 and count 3 give 10, 12 and 14, with
                    // child registers 10 and 11, 12 and 13, 14 and 15.
                    int aAdress = startAdress + (i * 2);
                    T aItem = new T()
                    {
                        Alias = alias + aAdress,
                        Adress = (aAdress),
                        Region = region,
                        DataType = datatType,
                        IsSwapped = isSwapped
                    };
                    // The prefix data must be set before the sub rows are built, because their
                    // aliases start from this item's ChildAlias.
                    InitPrefixData(prefix, aAdress, aItem);
                    aNewValues.Add(aItem);

                    //   CREATE SUB CODE
                    InitRegistersSubData(param.SelectedGmas.Registers, region, aAdress, aItem, aItem.IsSwapped);
                }

                // Try to append new values, insert if required to that position
                ((aHeader.Children as RangeObservableCollection<IModbusDataUnit>)).AddRange(insertPosition, aNewValues);
            }
        }

        /// <summary>
        /// Init sub data depends on swaping
        /// </summary>
        /// <param name="registers">registers from device, to be initialized infrastructure</param>
        /// <param name="region"></param>
        /// <param name="adress"></param>
        /// <param name="dataUnit">Parent data unit</param>
        /// <param name="swaped">Swaping register</param>
        public static void InitRegistersSubData(Dictionary<int, RegisterWraper> registers, int region, int adress, IModbusDataUnit dataUnit, bool swaped)
        {
            // Builds the two 16-bit rows under a 32-bit item at adress and adress + 1, each taking
            // its register from GetRegister, so both use counts rise. Their alias joins the
            // parent's ChildAlias, the register prefix and the address with underscores: a parent
            // ChildAlias of X10 gives X10_, the prefix, _10, and the same with _11 for the second
            // row.
            ShortDataUnit shortItemOne = new ShortDataUnit(GetRegister(registers, adress))
            {
                Alias = dataUnit.ChildAlias + "_" + Resources.Register_Prefix + "_" + adress,
                Adress = adress,
                Region = region,
                TypeName = Resources.Register_Prefix
            };
            shortItemOne.ChildAlias = shortItemOne.Alias;

            ShortDataUnit sortItemTwo = new ShortDataUnit(GetRegister(registers, adress + 1))
            {
                Alias = dataUnit.ChildAlias + "_" + Resources.Register_Prefix + "_" + (adress + 1),
                Adress = (adress + 1),
                Region = region,
                TypeName = Resources.Register_Prefix
            };
            sortItemTwo.ChildAlias = sortItemTwo.Alias;

            // Any earlier sub container has its value handler detached before it is replaced.
            if (dataUnit.SubContainer != null)
            {
                dataUnit.SubContainer.RemoveValueChangedHandler();
            }
            // swaped chooses SwapedShortSubContainer over SubDataContainer<short>; both receive
            // the same two rows in address order.
            if (swaped)
            {
                dataUnit.SubContainer = new SwapedShortSubContainer(new List<DataUnit<short>>() { shortItemOne, sortItemTwo }, dataUnit);
            }
            else
            {
                dataUnit.SubContainer = new SubDataContainer<short>(new List<DataUnit<short>>() { shortItemOne, sortItemTwo }, dataUnit);
            }

            // Each row is assigned its own value once the sub container is in place, which runs
            // the Value setter again.
            shortItemOne.Value = shortItemOne.Value;
            sortItemTwo.Value = sortItemTwo.Value;
        }

        /// <summary>
        /// Only the overload taking the model is supported.
        /// </summary>
        public void Execute()
        {
            throw new NotSupportedException();
        }
    }
}
