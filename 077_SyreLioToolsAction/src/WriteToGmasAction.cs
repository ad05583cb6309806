using SyreLio.Tools.Action.Properties;
using SyreLio.Tools.Model;
using System;
using System.Collections;
using SyreLio.Controller.Action;
using System.Windows.Forms;
using SyreLio.Tools.Model.ModbusConfiguration;

namespace SyreLio.Tools.Action
{
    public class WriteToGmasAction : IActionBaseExt<ModbusConfigurationToolModel>
    {
        /// <summary>
        /// Writes the edited item to the controller and mirrors the written value into the local
        /// register cache. With the connection closed, it only copies the edit into the selected
        /// item locally.
        /// </summary>
        public void Execute(ModbusConfigurationToolModel param)
        {
            if (param.Modbus.IsOpen())
            {
                bool result = true;
                int error;
                var editedItem = param.SelectedGmas.EditedItem;
                Type dataType = editedItem.GetType();
                try
                {
                    // Long and float values span two consecutive registers and are written
                    // together starting at the item's address.
                    if (dataType == typeof(LongDataUnit) || dataType == typeof(FloatDataUnit))
                    {
                        short[] register = new short[2];
                        register[0] = (editedItem.Children[0] as ShortDataUnit).Value;
                        register[1] = (editedItem.Children[1] as ShortDataUnit).Value;
                        result = param.Modbus.WriteRegisters(editedItem.Adress, register, out error);
                        if (result)
                        {
                            // The cache is updated only when the write succeeds, so it keeps
                            // matching the device.
                            param.SelectedGmas.Registers[editedItem.Adress].Register.Value = register[0];
                            param.SelectedGmas.Registers[editedItem.Adress + 1].Register.Value = register[1];
                        }
                    }
                    else if (dataType == typeof(ShortDataUnit))
                    {
                        ShortDataUnit shortDataUnit = (ShortDataUnit)editedItem;
                        result = param.Modbus.WriteSingleRegister(editedItem.Adress, shortDataUnit.Value, out error);
                        if (result)
                        {
                            param.SelectedGmas.Registers[editedItem.Adress].Register.Value = shortDataUnit.Value;
                        }
                    }
                    else if (param.SelectedGmas.SelectedItem.Parent != null)
                    {
                        ShortDataUnit writeByte = new ShortDataUnit();
                        writeByte.Value = (param.SelectedGmas.SelectedItem.Parent as ShortDataUnit).Value;
                        (writeByte.Children[param.SelectedGmas.SelectedItem.Parent.Children.IndexOf(param.SelectedGmas.SelectedItem)] as BitDataUnit).Value = (byte)editedItem.GetValue();
                        result = param.Modbus.WriteSingleRegister(editedItem.Adress, writeByte.Value, out error);
                        if (result)
                        {
                            param.SelectedGmas.Registers[editedItem.Adress].Register.Value = writeByte.Value;
                        }
                    }
                    else
                    {
                        // A top-level item that is not a register value is written as a single
                        // coil.
                        result = param.Modbus.WriteCoil(editedItem.Adress, (byte)editedItem.GetValue(), out error);
                        if (result)
                        {
                            param.SelectedGmas.SelectedItem.SetValue(param.SelectedGmas.EditedItem.GetValue());
                        }
                    }
                    if (!result)
                    {
                        ErrorMessage();
                    }
                }
                catch
                {
                    ErrorMessage();
                }
            }
            else
            {
                param.SelectedGmas.SelectedItem.SetValue(param.SelectedGmas.EditedItem.GetValue());
            }
        }

        private static void ErrorMessage()
        {
            MessageBox.Show(Resource.EditFailedMessage, Resource.EditFailed, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Walks from the selected item up to the root and builds a new chain of parents. Each
        /// level holds copies of the siblings and the edited item in place of the original, and the
        /// new root is returned.
        /// </summary>
        private static IModbusDataUnit Copy(ModbusConfigurationToolModel param)
        {
            IModbusDataUnit currentParent = param.SelectedGmas.SelectedItem;
            IModbusDataUnit newParent = param.SelectedGmas.EditedItem;
            while (currentParent.Parent != null)
            {
                IList newChildren = Activator.CreateInstance(currentParent.Parent.Children.GetType()) as IList;
                for (int i = 0; i < currentParent.Parent.Children.Count; i++)
                {
                    IModbusDataUnit child;
                    if (currentParent.Parent.Children[i] == currentParent)
                    {
                        child = newParent;
                    }
                    else
                    {
                        IModbusDataUnit source = currentParent.Parent.Children[i] as IModbusDataUnit;
                        child = Activator.CreateInstance(source.GetType()) as IModbusDataUnit;
                        child.SetValue(source.GetValue());
                        child.Adress = source.Adress;
                    }
                    newChildren.Add(child);
                }

                IModbusDataUnit parent = Activator.CreateInstance(currentParent.Parent.GetType()) as IModbusDataUnit;
                // The container type must have a constructor that takes the children list and its
                // owner.
                ISubDataContainer Container = Activator.CreateInstance(currentParent.Parent.SubContainer.GetType(), newChildren, parent) as ISubDataContainer;
                parent.Adress = currentParent.Parent.Adress;
                parent.SetValue(currentParent.Parent.GetValue());
                parent.SubContainer = Container;
                currentParent = currentParent.Parent;
                newParent = parent;
            }
            param.SelectedGmas.EditedItem.SetValue(param.SelectedGmas.EditedItem.GetValue());
            return newParent;
        }

        public void Execute()
        {
        }
    }
}
