/*
 * Reads the process-image values of EtherCAT slaves from a Maestro controller in bulk and stores
 * each one, as text, in the Value of the matching slave variable in the target model. On the first
 * call for a controller, Execute builds a bulk-read entry list from the slave input and output
 * lists. It configures read buffer 3 with that list, adds buffer 4 when more than 175 entries are
 * needed, and marks the controller as configured. Every call then reads the configured buffers and
 * joins their bytes. It walks the same slave lists in the same order, slicing 4- or 8-byte slots
 * and parsing them. The list builder and the parser for a PI_MANAGER2 or PI_MANAGER3 controller
 * must walk the variables identically, because each byte position is derived only from that order.
 */
using Common.Logging;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Strings;
using DraleLix.GMAS.MMCLibDotNET;
using DraleLix.GMAS.MMCLibDotNET.InternalArgs;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.GMAS.MMCLibDotNET.Recording;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SyreLio.EtherCATDiagnostics.Action
{
    public class EtherCATPIBulkReadAction : IActionBaseExt<MaestroTargetModel>
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(EtherCATPIBulkReadAction));
        /// <summary>
        /// Set only while the buffers are configured, and read on every later call to decide
        /// whether buffer 4 is also read; a call that finds the controller already configured
        /// relies on the value this instance stored on that earlier pass.
        /// </summary>
        private PIBulkReadWorkingMode workingMode;
        /// <summary>
        /// Most entries sent to one buffer in a single configuration call, so the two buffers
        /// together hold at most 350.
        /// </summary>
        private static readonly int MAX_ENTRIES_To_Read = 175;

        public void Execute(MaestroTargetModel maestro)
        {
            // A controller with neither PI manager feature is skipped without logging; when both
            // are present, the builder and parser below choose PI_MANAGER3.
            bool isMaestroPIManager2 = maestro.IsContainsFeature(NotationConventions.MaestroFeatureVersion_PI_MANAGER2);
            bool isMaestroPIManager3 = maestro.IsContainsFeature(NotationConventions.MaestroFeatureVersion_PI_MANAGER3);
            if (!isMaestroPIManager2 && !isMaestroPIManager3)
            {
                return;
            }

            // The bulk-read calls need the GMAS connection handle, so any other communication type
            // ends the call after logging.
            IGMASCommunication master = maestro.Communication as IGMASCommunication;
            if (master == null)
            {
                log.Error("maestro.Communication is not IGMASCommunication");
                return;
            }
            try
            {
                // Configuration runs once per controller: after it succeeds the flag stays set and
                // later calls go straight to the read, while a configuration call that throws
                // leaves the flag unset so the next call tries again.
                if (!maestro.IsPIReadingBufferConfiged)
                {
                    List<PI_BULKREAD_ENTRY> piParams = GetPIParametersFromTargetModel(maestro);
                    // Example: 175 entries fit buffer 3 exactly and get no extra entry; 174
                    // entries get one extra entry appended, giving 175.
                    if (piParams.Count() <= MAX_ENTRIES_To_Read)
                    {
                        if (piParams.Count() < MAX_ENTRIES_To_Read)
                        {
                            // The extra entry carries only a BOTH direction, with every other
                            // field at its default, and is appended only while the buffer still
                            // has a free slot.
                            piParams.Add(new PI_BULKREAD_ENTRY() { eDirection = (int)PIVarDirection.PROC_VAR_DIRECTION_BOTH });
                        }

                        log.Trace($"{maestro.Name} PI BULK READ CONFIG (buffer 3)");
                        workingMode = PIBulkReadWorkingMode.OneBuffer;
                        master.ConfigPIBulkRead(master.ConnectionHandle, NC_BULKREAD_CONFIG_PI_ENUM.NC_BULKREAD_CONFIG_PI_BUFFER3, piParams.ToArray());
                    }
                    else
                    {
                        // Example: 200 entries become 201 with the extra entry; buffer 3 gets
                        // entries 0 to 174 and buffer 4 the remaining 26. At 350 or more no extra
                        // entry is added.
                        if (piParams.Count() < MAX_ENTRIES_To_Read * 2)
                        {
                            piParams.Add(new PI_BULKREAD_ENTRY() { eDirection = (int)PIVarDirection.PROC_VAR_DIRECTION_BOTH });
                        }

                        log.Trace($"{maestro.Name} PI BULK READ CONFIG (buffer 3 and 4)");
                        workingMode = PIBulkReadWorkingMode.TwoBuffers;
                        master.ConfigPIBulkRead(master.ConnectionHandle, NC_BULKREAD_CONFIG_PI_ENUM.NC_BULKREAD_CONFIG_PI_BUFFER3, piParams.Take(MAX_ENTRIES_To_Read).ToArray());
                        master.ConfigPIBulkRead(master.ConnectionHandle, NC_BULKREAD_CONFIG_PI_ENUM.NC_BULKREAD_CONFIG_PI_BUFFER4, piParams.Skip(MAX_ENTRIES_To_Read).Take(MAX_ENTRIES_To_Read).ToArray());
                        // Entries past the 350th are never configured, so when the result is
                        // parsed the matching variables find no bytes left for them.
                        if (piParams.Count() > MAX_ENTRIES_To_Read * 2)
                        {
                            log.Warn($"{maestro.Name} PI BULK READ limmited space, not all parameters will be read");
                        }
                    }

                    maestro.IsPIReadingBufferConfiged = true;
                }

                byte[] params_3 = null;
                log.Trace($"{maestro.Name} PI BULK READ PERFORM");
                // Buffer 3 is always read, and its bytes start at offset 0 of the data the parser
                // walks.
                master.PerformPIBulkRead(master.ConnectionHandle, NC_BULKREAD_CONFIG_PI_ENUM.NC_BULKREAD_CONFIG_PI_BUFFER3, out params_3);
                byte[] params_4 = null;
                if (workingMode == PIBulkReadWorkingMode.TwoBuffers)
                {
                    log.Trace($"{maestro.Name} PI BULK READ PERFORM");
                    master.PerformPIBulkRead(master.ConnectionHandle, NC_BULKREAD_CONFIG_PI_ENUM.NC_BULKREAD_CONFIG_PI_BUFFER4, out params_4);
                    // Buffer 4 bytes are appended after buffer 3, so the joined array follows the
                    // order of the configured entry list.
                    params_3 = params_3.ToArray().Concat(params_4.ToArray()).ToArray();
                }
                SavePIParametersToTargetModel(maestro, params_3);
            }
            catch (Exception e)
            {
                // Any failure in configuring, reading or parsing is logged and swallowed, so a
                // failure partway through parsing leaves the variables past that point with their
                // earlier values.
                log.Error("Error reading PI bulkRead: " + e);
            }
        }

        /// <summary>
        /// Does nothing; the work needs a controller model and is done by the other overload.
        /// </summary>
        public void Execute()
        {
        }

        /// <summary>
        /// Returns null when the controller has no PI description or slave list. Otherwise returns
        /// a list filled by the PI_MANAGER3 builder when that feature is present and by the
        /// PI_MANAGER2 builder if not.
        /// </summary>
        private List<PI_BULKREAD_ENTRY> GetPIParametersFromTargetModel(MaestroTargetModel maestro)
        {
            if (maestro.GallerexPI == null || maestro.GallerexPI.SlaveGallerexPIList == null) return null;

            List<PI_BULKREAD_ENTRY> lstToReturn = new List<PI_BULKREAD_ENTRY>();

            bool isMaestroPIManager3 = maestro.IsContainsFeature(NotationConventions.MaestroFeatureVersion_PI_MANAGER3);
            if (isMaestroPIManager3)
            {
                GetPIParametersFromTargetModel_PI_Manager3(maestro, lstToReturn);
            }
            else
            {
                GetPIParametersFromTargetModel_PI_Manager2(maestro, lstToReturn);
            }

            return lstToReturn;
        }

        /// <summary>
        /// Builds one entry for each non-boolean variable and one for each boolean that starts a
        /// byte, in slave-list order. Each entry then lines up with the slot the PI_MANAGER2 parser
        /// reads for it. An entry holds the mapped direction, the slave's axis reference and the
        /// variable offset as its index.
        /// </summary>
        private void GetPIParametersFromTargetModel_PI_Manager2(MaestroTargetModel maestro, List<PI_BULKREAD_ENTRY> lstToReturn)
        {
            // slave start offset is according PI_MANAGER2
            foreach (var item in maestro.GallerexPI.SlaveGallerexPIList)
            {
                SlaveGallerexPI slaveGallerexPI = item.Value;
                if (slaveGallerexPI.InputList != null)
                {
                    foreach (VariableGallerexPIEx param in slaveGallerexPI.InputList)
                    {
                        string type = param.DataType.Trim();
                        // Input codes 11 and 12 (String and the second boolean code in GetPIType)
                        // get no entry, just as the parser skips them.
                        if (type== "11" || type == "12") continue;
                        // A boolean is kept only when its bit offset is a multiple of 8. For
                        // example, bits 0 to 15 give entries for bits 0 and 8 only. An offset that
                        // fails to parse counts as 0 and is kept.
                        if (type == "0")
                        {
                            Int32.TryParse(param.BitOfsset, out int offset);
                            if (offset % 8 != 0) continue;
                        }
                        
                        var axesRef = GetAxesRef(maestro.Axes, slaveGallerexPI.Id);
                        lstToReturn.Add(new PI_BULKREAD_ENTRY() { eDirection = (byte)PIDirectionEnumAdaptor(param.InOutType), usAxisRef = GetAxesRef(maestro.Axes, slaveGallerexPI.Id), usIndex = (UInt16)param.VarOffset });
                    }
                }

                if (slaveGallerexPI.OutputList != null)
                {
                    // Outputs are not filtered by code 11 or 12, so those variables each get an
                    // entry here.
                    foreach (VariableGallerexPIEx param in slaveGallerexPI.OutputList)
                    {
                        string type = param.DataType.Trim();
                        if (type == "0")
                        {
                            Int32.TryParse(param.BitOfsset, out int offset);
                            if (offset % 8 != 0) continue;
                        }

                        lstToReturn.Add(new PI_BULKREAD_ENTRY() { eDirection = (byte)PIDirectionEnumAdaptor(param.InOutType), usAxisRef = GetAxesRef(maestro.Axes, slaveGallerexPI.Id), usIndex = (UInt16)param.VarOffset });
                    }
                }
            }
        }

        /// <summary>
        /// Builds the PI_MANAGER3 list, where each slave's booleans are packed eight to an entry.
        /// Those entries sit ahead of the slave's other variables of the same direction. This
        /// matches the PI_MANAGER3 parser, which reads all boolean slots first and then the other
        /// values.
        /// </summary>
        private void GetPIParametersFromTargetModel_PI_Manager3(MaestroTargetModel maestro, List<PI_BULKREAD_ENTRY> lstToReturn)
        {
            // slave start offset is according PI_MANAGER3
            foreach (var item in maestro.GallerexPI.SlaveGallerexPIList)
            {
                SlaveGallerexPI slaveGallerexPI = item.Value;
                // Index where this slave's input block starts; boolean entries are inserted
                // relative to it.
                int iInsertBoolOfssetInput = lstToReturn.Count;
                if (slaveGallerexPI.InputList != null)
                {
                    int iBoolCounter = 0;
                    foreach (VariableGallerexPIEx param in slaveGallerexPI.InputList)
                    {
                        string type = param.DataType.Trim();
                        if (type == "11" || type == "12") continue;

                        if (type == "0")
                        {
                            iBoolCounter++;
                            Int32.TryParse(param.BitOfsset, out int offset);
                            // Only the 1st, 9th, 17th boolean and so on produce an entry, one per
                            // group of eight, whatever their bit offsets.
                            if (iBoolCounter % 8 != 1) continue;
                        }

                        var axesRef = GetAxesRef(maestro.Axes, slaveGallerexPI.Id);
                        if (type == "0")
                        {
                            // The index is block start + counter / 8: the 1st boolean (counter 1)
                            // goes to start + 0 and the 9th (counter 9) to start + 1. This pushes
                            // any non-boolean entries already added behind the boolean entries.
                            lstToReturn.Insert(iInsertBoolOfssetInput + iBoolCounter / 8,
                            new PI_BULKREAD_ENTRY()
                            {
                                eDirection = (byte)PIDirectionEnumAdaptor(param.InOutType),
                                usAxisRef = GetAxesRef(maestro.Axes, slaveGallerexPI.Id),
                                usIndex = (UInt16)param.VarOffset
                            });
                        }
                        else
                        {
                            lstToReturn.Add(new PI_BULKREAD_ENTRY() { eDirection = (byte)PIDirectionEnumAdaptor(param.InOutType), usAxisRef = GetAxesRef(maestro.Axes, slaveGallerexPI.Id), usIndex = (UInt16)param.VarOffset });
                        }
                    }
                }

                if (slaveGallerexPI.OutputList != null)
                {
                    // The output block starts after all of this slave's input entries, and its
                    // boolean counter restarts at zero.
                    iInsertBoolOfssetInput = lstToReturn.Count;
                    int iBoolCounter = 0;
                    foreach (VariableGallerexPIEx param in slaveGallerexPI.OutputList)
                    {
                        string type = param.DataType.Trim();
                        // Only code 12 is skipped among outputs, so a code 11 output gets an
                        // entry, and the parser consumes a 4-byte slot for it.
                        if (type == "12") continue;
                        if (type == "0")
                        {
                            iBoolCounter++;
                            Int32.TryParse(param.BitOfsset, out int offset);
                            if (iBoolCounter % 8 != 1) continue;
                        }

                        if (type == "0")
                        {
                            lstToReturn.Insert(iInsertBoolOfssetInput + iBoolCounter / 8,
                                new PI_BULKREAD_ENTRY()
                                {
                                    eDirection = (byte)PIDirectionEnumAdaptor(param.InOutType),
                                    usAxisRef = GetAxesRef(maestro.Axes, slaveGallerexPI.Id),
                                    usIndex = (UInt16)param.VarOffset
                                });
                        }
                        else
                        {
                            lstToReturn.Add(new PI_BULKREAD_ENTRY() { eDirection = (byte)PIDirectionEnumAdaptor(param.InOutType), usAxisRef = GetAxesRef(maestro.Axes, slaveGallerexPI.Id), usIndex = (UInt16)param.VarOffset });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps the variable's direction to the bulk-read direction; any value not listed is read
        /// as both directions.
        /// </summary>
        private PIVarDirection PIDirectionEnumAdaptor(InOutputTypeEnum var)
        {
            switch (var)
            {
                case InOutputTypeEnum.Input:
                    return PIVarDirection.PROC_VAR_DIRECTION_INPUT;
                case InOutputTypeEnum.OutputInput:
                    return PIVarDirection.PROC_VAR_DIRECTION_BOTH;
                case InOutputTypeEnum.Output:
                    return PIVarDirection.PROC_VAR_DIRECTION_OUTPUT;
                default:
                    return PIVarDirection.PROC_VAR_DIRECTION_BOTH; ;
            }
        }

        /// <summary>
        /// Returns the AxisRef of the first axis that has the given ID and is a GMAS network model,
        /// passing over other models with that ID. The result is 0 when axes is null, nothing
        /// matches or AxisRef is null.
        /// </summary>
        private UInt16 GetAxesRef(List<TargetModel> axes, int id)
        {
            if (axes == null) return 0;

            foreach (var item in axes)
            {
                if (item.ID == id)
                {
                    if (item is GMASNetworkTargetModel)
                    {
                        GMASNetworkTargetModel gmasNetModel = item as GMASNetworkTargetModel;
                        return (UInt16)(gmasNetModel.AxisRef == null ? 0 : gmasNetModel.AxisRef);
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Chooses the parser by the same feature test the list builder used, so the bytes are
        /// sliced in the order their entries were configured.
        /// </summary>
        private void SavePIParametersToTargetModel(MaestroTargetModel maestro, byte[] parameters)
        {
            bool isMaestroPIManager3 = maestro.IsContainsFeature(NotationConventions.MaestroFeatureVersion_PI_MANAGER3);
            if (isMaestroPIManager3)
            {
                SavePIParametersToTargetModel_PI_Manager_3(maestro, parameters);
            }
            else
            {
                SavePIParametersToTargetModel_PI_Manager_2(maestro, parameters);
            }
        }

        /// <summary>
        /// Walks the joined bytes with one running offset shared by all slaves. For each slave's
        /// inputs and then its outputs, booleans are read first from 4-byte slots holding eight
        /// each. Every other value then comes from a slot of its own size, raised to at least 4
        /// bytes.
        /// </summary>
        private void SavePIParametersToTargetModel_PI_Manager_3(MaestroTargetModel maestro, byte[] parameters)
        {
            int iOffset = 0;
            // slave start offset is according PI_MANAGER3
            foreach (var item in maestro.GallerexPI.SlaveGallerexPIList)
            {
                SlaveGallerexPI slaveGallerexPI = item.Value;
                if (slaveGallerexPI.InputList != null)
                {
                    // The boolean pass runs only if the list holds a boolean, so a list without
                    // booleans consumes no boolean slot.
                    int iBoolCount = GetBoolParamCount(slaveGallerexPI.InputList);
                    if( iBoolCount > 0)
                    {
                        int iBitOfsetPerEightBoolVariable = 0;
                        foreach (VariableGallerexPIEx param in slaveGallerexPI.InputList)
                        {
                            string type = param.DataType.Trim();
                            if (type == "11" || type == "12") continue;

                            Type typePIValue = GetPIType(((VariableGallerexPI)param).DataType);
                            if (typePIValue == typeof(bool))
                            {
                                // All eight booleans of a group read the same 4 bytes, and
                                // ParsePIValue picks bit number counter mod 8 from them.
                                byte[] valueBytes = parameters.Skip(iOffset).Take(4).ToArray();

                                // The offset moves on only after the eighth boolean of a group.
                                // Example: with 10 booleans, bools 0 to 7 read bytes 0 to 3 and
                                // bools 8 and 9 read bytes 4 to 7.
                                if( iBitOfsetPerEightBoolVariable % 8 == 7)
                                {
                                    iOffset += 4;
                                }
                                if (valueBytes.Length > 0)
                                {
                                    param.Value = ParsePIValue(typePIValue, valueBytes, maestro.IsBigEndians(), iBitOfsetPerEightBoolVariable);
                                }
                                iBitOfsetPerEightBoolVariable++;
                            }
                        }

                        // Closes a partly filled group: with 10 booleans the counter ends at 10,
                        // so the offset advances from 4 to 8. With exactly 8, the offset already
                        // moved at the eighth boolean and nothing is added.
                        if (iBitOfsetPerEightBoolVariable % 8 != 0)
                        {
                            iOffset += 4;
                        }
                    }

                    // A second pass over the same list reads the non-boolean values, which the
                    // builder placed after the boolean entries.
                    foreach (VariableGallerexPIEx param in slaveGallerexPI.InputList)
                    {
                        string type = param.DataType.Trim();
                        if (type == "11" || type == "12") continue;

                        Type typePIValue = GetPIType(param.DataType);
                        Int32.TryParse(param.BitOfsset, out int bitOfset);
                        if (typePIValue != typeof(bool))
                        {
                            int iTypeSizeInBytes = GetPITypeSize(typePIValue);
                            // Slots are at least 4 bytes, so a 1- or 2-byte value still consumes 4
                            // bytes, and 8-byte types consume 8.
                            if (iTypeSizeInBytes < 4) iTypeSizeInBytes = 4;
                            byte[] valueBytes = parameters.Skip(iOffset).Take(iTypeSizeInBytes).ToArray();
                            iOffset += iTypeSizeInBytes;
                            // Skip past the end of the buffer yields no bytes, so a variable with
                            // no data left keeps its previous value.
                            if (valueBytes.Length > 0)
                            {
                                param.Value = ParsePIValue(typePIValue, valueBytes, maestro.IsBigEndians(), bitOfset);
                            }
                        }
                    }
                }

                if (slaveGallerexPI.OutputList != null)
                {
                    int iBoolCount = GetBoolParamCount(slaveGallerexPI.OutputList);
                    if (iBoolCount > 0)
                    {
                        int iBitOfsetPerEightBoolVariable = 0;
                        foreach (VariableGallerexPIEx param in slaveGallerexPI.OutputList)
                        {
                            string type = param.DataType.Trim();
                            if (type == "11" || type == "12") continue;

                            Type typePIValue = GetPIType(((VariableGallerexPI)param).DataType);
                            if (typePIValue == typeof(bool))
                            {
                                byte[] valueBytes = parameters.Skip(iOffset).Take(4).ToArray();

                                if (iBitOfsetPerEightBoolVariable % 8 == 7)
                                {
                                    iOffset += 4;
                                }

                                // Unlike the input pass, an empty slice is still passed on;
                                // ParsePIValue then logs it and the value becomes an empty string.
                                param.Value = ParsePIValue(typePIValue, valueBytes, maestro.IsBigEndians(), iBitOfsetPerEightBoolVariable);

                                iBitOfsetPerEightBoolVariable++;
                            }
                        }

                        if (iBitOfsetPerEightBoolVariable % 8 != 0)
                        {
                            iOffset += 4;
                        }
                    }

                    // This pass does not filter codes 11 and 12. Code 12 maps to Boolean and is
                    // skipped by the check below. Code 11 maps to String, consumes a 4-byte slot
                    // and parses to an empty string.
                    foreach (VariableGallerexPIEx param in slaveGallerexPI.OutputList)
                    {
                        Type typePIValue = GetPIType(((VariableGallerexPI)param).DataType);
                        int iTypeSizeInBytes = GetPITypeSize(typePIValue);
                        Int32.TryParse(param.BitOfsset, out int bitOfset);
                        if (typePIValue != typeof(bool))
                        {
                            if (iTypeSizeInBytes < 4) iTypeSizeInBytes = 4;
                            byte[] valueBytes = parameters.Skip(iOffset).Take(iTypeSizeInBytes).ToArray();
                            iOffset += iTypeSizeInBytes;
                            if (valueBytes.Length > 0)
                            {
                                param.Value = ParsePIValue(typePIValue, valueBytes, maestro.IsBigEndians(), bitOfset);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the joined bytes with one running offset, in the same slave and variable order as
        /// the PI_MANAGER2 builder. Every non-boolean value takes a slot of its size raised to at
        /// least 4 bytes. Booleans share a 4-byte slot opened by the one whose bit offset is a
        /// multiple of 8.
        /// </summary>
        private void SavePIParametersToTargetModel_PI_Manager_2(MaestroTargetModel maestro, byte[] parameters)
        {
            int iOffset = 0;
            // slave start offset is according PI_MANAGER2
            foreach (var item in maestro.GallerexPI.SlaveGallerexPIList)
            {
                SlaveGallerexPI slaveGallerexPI = item.Value;
                if (slaveGallerexPI.InputList != null)
                {
                    foreach (VariableGallerexPIEx param in slaveGallerexPI.InputList)
                    {
                        string type = param.DataType.Trim();
                        if (type == "11" || type == "12") continue;

                        Type typePIValue = GetPIType(param.DataType);
                        Int32.TryParse(param.BitOfsset, out int bitOfset);

                        bool isCopyToParameters = true;
                        int iArrayOffset = 0;
                        // A boolean never moves the offset after reading: the one on a byte
                        // boundary advances it by 4 first, and every boolean reads the slot ending
                        // at the current offset. Example: bits 0 to 7 followed by an Int32. Bit 0
                        // moves the offset from 0 to 4 and all eight booleans read bytes 0 to 3.
                        // The Int32 then reads bytes 4 to 7, leaving the offset at 8.
                        if (typePIValue == typeof(bool))
                        {
                            iArrayOffset = 4;
                            isCopyToParameters = false;
                            if (bitOfset % 8 == 0)
                            {
                                iOffset += 4;
                            }
                        }

                        int iTypeSizeInBytes = GetPITypeSize(typePIValue);

                        if (iTypeSizeInBytes < 4) iTypeSizeInBytes = 4;

                        byte[] valueBytes = parameters.Skip(iOffset - iArrayOffset).Take(iTypeSizeInBytes).ToArray();
                        if (isCopyToParameters)
                        {
                            iOffset += iTypeSizeInBytes;
                        }
                        if (valueBytes.Length > 0)
                        {
                            // The bit offset itself is passed, and ParsePIValue uses it mod 8 as
                            // the bit number within the slot.
                            param.Value = ParsePIValue(typePIValue, valueBytes, maestro.IsBigEndians(), bitOfset);
                        }
                    }
                }

                if (slaveGallerexPI.OutputList != null)
                {
                    foreach (VariableGallerexPIEx param in slaveGallerexPI.OutputList)
                    {
                        // Outputs follow the same slot rules as inputs, but without the code 11
                        // and 12 filter.
                        Type typePIValue = GetPIType(((VariableGallerexPI)param).DataType);
                        int iTypeSizeInBytes = GetPITypeSize(typePIValue);
                        Int32.TryParse(param.BitOfsset, out int bitOfset);

                        bool isCopyToParameters = true;
                        int iArrayOffset = 0;
                        if (typePIValue == typeof(bool))
                        {
                            iArrayOffset = 4;
                            isCopyToParameters = false;
                            if (bitOfset % 8 == 0)
                            {
                                iOffset += 4;
                            }
                        }

                        if (iTypeSizeInBytes < 4) iTypeSizeInBytes = 4;

                        byte[] valueBytes = parameters.Skip(iOffset - iArrayOffset).Take(iTypeSizeInBytes).ToArray();
                        if (isCopyToParameters)
                        {
                            iOffset += iTypeSizeInBytes;
                        }
                        if (valueBytes.Length > 0)
                        {
                            param.Value = ParsePIValue(typePIValue, valueBytes, maestro.IsBigEndians(), bitOfset);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts the entries the parsers treat as booleans, skipping codes 11 and 12. The code is
        /// looked up untrimmed, and unrecognised codes map to Boolean, so those are counted too.
        /// </summary>
        private int GetBoolParamCount(System.Collections.ObjectModel.ObservableCollection<VariableGallerexPIEx> list)
        {
            int iCounter = 0;
            foreach (VariableGallerexPIEx param in list)
            {
                string type = param.DataType.Trim();
                if (type == "11" || type == "12") continue;

                Type typePIValue = GetPIType(((VariableGallerexPI)param).DataType);
                if (typePIValue == typeof(bool))
                {
                    iCounter++;
                }
            }

            return iCounter;
        }

        //##############################################//
        // conversion taken from Maestro Server converion
        //#############################################//
        private Type GetPIType(string type)
        {
            // Maps the numeric type code to a .NET type. Codes 0 and 12 map to Boolean, as does
            // any unrecognised code, including one with surrounding spaces, since callers pass the
            // code untrimmed.
            switch (type)
            {
                case "0":
                    return typeof(Boolean);
                case "1":
                    return typeof(SByte);
                case "2":
                    return typeof(Byte);
                case "3":
                    return typeof(Int16);
                case "4":
                    return typeof(UInt16);
                case "5":
                    return typeof(Int32);
                case "6":
                    return typeof(UInt32);
                case "7":
                    return typeof(Int64);
                case "8":
                    return typeof(UInt64);
                case "9":
                    return typeof(Single);
                case "10":
                    return typeof(Double);
                case "11":
                    return typeof(String);
                case "12":
                    return typeof(Boolean);
                default:
                    return typeof(Boolean);
            }
        }

        private int GetPITypeSize(Type type)
        {
            // Size in bytes by type name. Boolean and String are not listed under their names and
            // fall to the default of 1, and every caller raises results below 4 to 4.
            switch (type.Name)
            {
                case "Bool":
                    return 1;
                case "SByte":
                    return 1;
                case "Byte":
                    return 1;
                case "Int16":
                    return 2;
                case "UInt16":
                    return 2;
                case "Int32":
                    return 4;
                case "UInt32":
                    return 4;
                case "Int64":
                    return 8;
                case "UInt64":
                    return 8;
                case "Single":
                    return 4;
                case "Double":
                    return 8;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Turns one slot of bytes into the value's decimal text; isSwapNeeded receives the
        /// controller's big-endian flag, and piOffset is the bit number used for booleans.
        /// </summary>
        private string ParsePIValue(Type type, byte[] arr, bool isSwapNeeded = true, int piOffset = -1)
        {
            try
            {
                if (arr.Length == 0)
                {
                    log.Error($"Buffer empty for piOffset {piOffset} for type {type.Name}");
                    return string.Empty;
                }

                if (isSwapNeeded)
                {
                    // Reverses the whole slot before BitConverter reads it from index 0, so a
                    // 2-byte type in a 4-byte slot takes what were the slot's last two bytes.
                    arr = Enumerable.Reverse(arr).ToArray();
                }

                switch (type.Name)
                {
                    case "Boolean":
                        // BitArray numbers bits from the least significant bit of element 0, so
                        // bit numbers 0 to 7 all come from the first byte of the slot after any
                        // reversal.
                        var bits = new BitArray(arr);
                        return bits[piOffset % 8] ? "1" : "0";
                    case "SByte":
                        return ((sbyte)arr[0]).ToString();
                    case "Byte":
                        return arr[0].ToString();
                    case "Int16":
                        return BitConverter.ToInt16(arr, 0).ToString();
                    case "UInt16":
                        return BitConverter.ToUInt16(arr, 0).ToString();
                    case "Int32":
                        return BitConverter.ToInt32(arr, 0).ToString();
                    case "UInt32":
                        return BitConverter.ToUInt32(arr, 0).ToString();
                    case "Int64":
                        return BitConverter.ToInt64(arr, 0).ToString();
                    case "UInt64":
                        return BitConverter.ToUInt64(arr, 0).ToString();
                    case "Single":
                        return BitConverter.ToSingle(arr, 0).ToString();
                    case "Double":
                        return BitConverter.ToDouble(arr, 0).ToString();
                    default:
                        return "";
                }
            }
            catch (Exception ex)
            {
                // Reached, for example, when an 8-byte type gets a slice shorter than 8 bytes at
                // the end of the buffer and BitConverter throws. The value then becomes a single
                // space rather than an empty string.
                log.Error("Error = " + ex);
                return " ";
            }
        }
    }
}
