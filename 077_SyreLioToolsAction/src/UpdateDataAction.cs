using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using SyreLio.ErrorProcessing;
using SyreLio.Tools.Model;
using Common.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Tools.Model.ModbusConfiguration;

namespace SyreLio.Tools.Action
{
    public class UpdateDataAction : IActionBaseExt<ModbusConfigurationToolModel>
    {
        private const int TcpConnectionClosedError = 69;

        /// <summary>
        /// Reads registers, then coils, then inputs in one pass. Any exception is logged and
        /// swallowed, so a failed read never reaches the caller.
        /// </summary>
        public void Execute(ModbusConfigurationToolModel param)
        {
            try
            {
                // Nothing is read while the target has polling threads disabled.
                if (!param.SelectedGmas.Target.DisablePollingThreads)
                {
                    FillRegister(param);
                    FillCoils(param);
                    FillInputs(param);
                }
            }
            catch
            {
                ILog Log = LogManager.GetLogger(typeof(UpdateDataAction));
                Log.Error("Failed to get data for Gmas " + param.SelectedGmas.Target.Name);
            }
        }

        private void FillRegister(ModbusConfigurationToolModel param)
        {
            if (param.SelectedGmas.Registers.Count > 0)
            {
                Dictionary<int, RegisterWraper> registersBackup;
                ModbusMaster modbusBackup;
                // Takes the master and a copy of the register map under the model lock. The
                // chunked reads below then run outside the lock and see a fixed set of addresses.
                lock (param.thisLock)
                {
                    modbusBackup = param.Modbus;
                    registersBackup = new Dictionary<int, RegisterWraper>(param.SelectedGmas.Registers);
                }

                int registerStartAdress = registersBackup.Keys.Min();
                // The span covers every address from the lowest to the highest, gaps included. For
                // example, keys 10, 11 and 15 give start 10 and count 6.
                int registerCount = registersBackup.Keys.Max() - registerStartAdress + 1;

                Action<int, int> func = (itemsStartAdress, itemsCount) =>
                {
                    int errorResult;
                    short[] result = new short[itemsCount];
                    if (modbusBackup.ReadRegisters(itemsStartAdress, itemsCount, ref result, out errorResult))
                    {
                        for (int i = 0; i < result.Length; i++)
                        {
                            RegisterWraper register;
                            // Addresses in a gap are read from the device but have no wrapper, so
                            // their values are dropped.
                            if (registersBackup.TryGetValue(itemsStartAdress + i, out register))
                            {
                                register.Register.Value = result[i];
                            }
                        }
                    }
                    else
                    {
                        // Only a closed TCP connection stops the server; other read errors leave
                        // polling running.
                        if (errorResult == TcpConnectionClosedError)
                        {
                            StopAction stopAction = ActionsRepository.Instance.GetIAction(typeof(StopAction)) as StopAction;
                            // Runs once for each failing chunk, so one lost connection can stop
                            // the server and show the message several times.
                            stopAction.Execute(param);
                            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Fatal, false, "ConnectionLost");
                        }
                    }
                };

                ExecuteSeparated(func, registerCount, registerStartAdress, ModbusConfigurationToolModel.RegisterMaxRequestCount);
            }
        }

        private void FillCoils(ModbusConfigurationToolModel param)
        {
            HeaderDataUnit coils = GetHeader(param, GmasDataType.Coil);
            if (coils != null && coils.Children.Count > 0)
            {
                Dictionary<int, IModbusDataUnit> coilsBackup;
                ModbusMaster modbusBackup;
                lock (param.thisLock)
                {
                    modbusBackup = param.Modbus;
                    // ToDictionary throws on a duplicate address, and the outer catch then skips
                    // the rest of this pass.
                    coilsBackup = (coils.Children as IList<IModbusDataUnit>).ToDictionary((IModbusDataUnit item) => { return item.Adress; });
                }

                int coilsStartAdress = coilsBackup.Keys.Min();
                int coilsCount = coilsBackup.Keys.Max() - coilsStartAdress + 1;

                Action<int, int> func = (itemsStartAdress, itemsCount) =>
                {
                    int errorResult;
                    byte[] result = new byte[itemsCount];
                    if (modbusBackup.ReadCoils(itemsStartAdress, itemsCount, ref result, out errorResult))
                    {
                        for (int i = 0; i < result.Length; i++)
                        {
                            IModbusDataUnit coil;
                            if (coilsBackup.TryGetValue(itemsStartAdress + i, out coil))
                            {
                                coil.SetValue(result[i]);
                            }
                        }
                    }
                    else
                    {
                        if (errorResult == TcpConnectionClosedError)
                        {
                            StopAction stopAction = ActionsRepository.Instance.GetIAction(typeof(StopAction)) as StopAction;
                            stopAction.Execute(param);
                            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Fatal, false, "ConnectionLost");
                        }
                    }
                };

                ExecuteSeparated(func, coilsCount, coilsStartAdress, ModbusConfigurationToolModel.BitMaxRequestCount);
            }
        }

        private void FillInputs(ModbusConfigurationToolModel param)
        {
            HeaderDataUnit inputs = GetHeader(param, GmasDataType.Input);
            if (inputs != null && inputs.Children.Count > 0)
            {
                Dictionary<int, IModbusDataUnit> coilsBackup;
                ModbusMaster modbusBackup;
                lock (param.thisLock)
                {
                    modbusBackup = param.Modbus;
                    coilsBackup = (inputs.Children as IList<IModbusDataUnit>).ToDictionary((IModbusDataUnit item) => { return item.Adress; });
                }

                int inputsStartAdress = coilsBackup.Keys.Min();
                int inputsCount = coilsBackup.Keys.Max() - inputsStartAdress + 1;

                Action<int, int> func = (itemsStartAdress, itemsCount) =>
                {
                    int errorResult;
                    byte[] result = new byte[itemsCount];
                    if (modbusBackup.ReadInputs(itemsStartAdress, itemsCount, ref result, out errorResult))
                    {
                        for (int i = 0; i < result.Length; i++)
                        {
                            IModbusDataUnit coil;
                            if (coilsBackup.TryGetValue(itemsStartAdress + i, out coil))
                            {
                                coil.SetValue(result[i]);
                            }
                        }
                    }
                    else
                    {
                        if (errorResult == TcpConnectionClosedError)
                        {
                            StopAction stopAction = ActionsRepository.Instance.GetIAction(typeof(StopAction)) as StopAction;
                            stopAction.Execute(param);
                            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Fatal, false, "ConnectionLost");
                        }
                    }
                };

                ExecuteSeparated(func, inputsCount, inputsStartAdress, ModbusConfigurationToolModel.BitMaxRequestCount);
            }
        }

        private HeaderDataUnit GetHeader(ModbusConfigurationToolModel param, GmasDataType datatType)
        {
            ModbusHeaderDataUnit result = null;
            foreach (var item in param.SelectedGmas.Data)
            {
                ModbusHeaderDataUnit header = item as ModbusHeaderDataUnit;
                if (header != null && header.DataType == datatType)
                {
                    result = header;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Calls func on consecutive blocks of at most maxItemRequest items until itemsCount is
        /// used up. For example, 250 items from address 0 with a limit of 100 give calls (0,100),
        /// (100,100) and (200,50). A zero or negative count makes no calls.
        /// </summary>
        private static void ExecuteSeparated(Action<int, int> func, int itemsCount, int itemsStartAdress, int maxItemRequest)
        {
            int leftItemsCount = itemsCount;
            int itemsAdress = itemsStartAdress;
            while (leftItemsCount > 0)
            {
                int requestedItems = leftItemsCount;
                if (leftItemsCount > maxItemRequest)
                {
                    requestedItems = maxItemRequest;
                }
                leftItemsCount -= requestedItems;
                func(itemsAdress, requestedItems);
                itemsAdress += requestedItems;
            }
        }

        private static void ExecuteSeparatedRegister(ModbusMaster modbusBackup, Dictionary<int, RegisterWraper> registersBackup, int itemsCount, int itemsStartAdress, int maxItemRequest)
        {
            int leftItemsCount = itemsCount;
            int itemsAdress = itemsStartAdress;
            while (leftItemsCount > 0)
            {
                int requestedItems = leftItemsCount;
                if (leftItemsCount > maxItemRequest)
                {
                    requestedItems = maxItemRequest;
                }
                leftItemsCount -= requestedItems;
                int errorResult;
                short[] result = new short[itemsCount];
                if (modbusBackup.ReadRegisters(itemsStartAdress, itemsCount, ref result, out errorResult))
                {
                    for (int i = 0; i < result.Length; i++)
                    {
                        RegisterWraper register;
                        if (registersBackup.TryGetValue(itemsStartAdress + i, out register))
                        {
                            register.Register.Value = result[i];
                        }
                    }
                }

                itemsAdress += requestedItems;
            }
        }

        public void Execute()
        {
        }
    }
}
