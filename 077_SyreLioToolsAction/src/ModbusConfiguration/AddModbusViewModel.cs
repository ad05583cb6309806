/*
 * Keeps a Modbus entry's data type (coil, input or holding register) and its display type in step,
 * and writes the result into the shared model. Changing either property sets the model's DataType
 * and Alias from the chosen type. Changing the data type also works out whether a separate display
 * type can be picked and whether swap is shown. Model must be assigned before any other property
 * is set, since every setter reads or writes it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.ModbusConfiguration;

namespace SyreLio.Tools.Action.ModbusConfiguration
{
    public class AddModbusViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared with the setters below: DisplayType and DisplayTypeEnabled overwrite its DataType
        /// and Alias.
        /// </summary>
        private AddModbusDataModel model;
        private GmasType dataType;
        private bool dispalyTypeEnabled;
        private bool swapVisible;
        private GmasType displayType;

        public AddModbusViewModel()
        {
        }

        public AddModbusDataModel Model
        {
            get { return model; }
            set
            {
                model = value;
                // The stored DataType is read here before the property setters overwrite it, along
                // with Alias, which is reset to the chosen type's DefaultAlias.
                if (model.DataType == GmasDataType.Coil || model.DataType == GmasDataType.Input)
                {
                    DataType = model.DataTypeList.First(item => item.DataType == model.DataType);
                    DisplayType = model.DisplayTypeList.First(item => item.DataType == DataType.DataType);
                }
                else
                {
                    // DisplayType is set before DataType because the DataType setter reads the
                    // current DisplayType. Given a stored Float, the display becomes Float, the
                    // data type HoldingRegister, and Float is kept.
                    DisplayType = model.DisplayTypeList.First(item => item.DataType == model.DataType);
                    DataType = model.DataTypeList.First(item => item.DataType == GmasDataType.HoldingRegister);
                }
                OnPropertyChanged("Model");
            }
        }

        public GmasType DataType
        {
            get { return dataType; }
            set
            {
                dataType = value;
                // Only holding registers let the user pick a separate display type.
                DisplayTypeEnabled = (dataType.DataType != GmasDataType.Coil) &&
                                     (dataType.DataType != GmasDataType.Input);
                // Runs after DisplayTypeEnabled, so the model ends up holding the display type's
                // DataType and Alias.
                DisplayType = GetDisplayType();
                OnPropertyChanged("DataType");
            }
        }

        private GmasType GetDisplayType()
        {
            // With HoldingRegister chosen while Short is displayed, this finds the HoldingRegister
            // entry, and the check below keeps Short.
            GmasType displayType = model.DisplayTypeList.First(item => item.DataType == DataType.DataType);
            // A register display type already chosen (Float, Long or Short) is kept.
            if (displayType.DataType == GmasDataType.HoldingRegister &&
                DisplayType.DataType != GmasDataType.Coil && DisplayType.DataType != GmasDataType.Input)
            {
                displayType = DisplayType;
            }
            return displayType;
        }

        public bool DisplayTypeEnabled
        {
            get { return dispalyTypeEnabled; }
            set
            {
                dispalyTypeEnabled = value;
                // When enabled, the model takes the display type's values; otherwise it takes the
                // data type's.
                if (value)
                {
                    model.DataType = DisplayType.DataType;
                    model.Alias = DisplayType.DefaultAlias;
                    SetSwapVisible();
                }
                else
                {
                    model.DataType = dataType.DataType;
                    model.Alias = dataType.DefaultAlias;
                    SwapVisible = false;
                }
                OnPropertyChanged("DisplayTypeEnabled");
            }
        }

        private void SetSwapVisible()
        {
            // Swap shows for any display type other than plain HoldingRegister, such as Float or
            // Long.
            SwapVisible = (DisplayType.DataType != GmasDataType.HoldingRegister);
        }

        public bool SwapVisible
        {
            get { return swapVisible; }
            set
            {
                swapVisible = value;
                OnPropertyChanged("SwapVisible");
            }
        }

        public GmasType DisplayType
        {
            get { return displayType; }
            set
            {
                displayType = value;
                SetSwapVisible();
                // The model is written on every change, so the value last set wins.
                model.DataType = DisplayType.DataType;
                model.Alias = DisplayType.DefaultAlias;
                OnPropertyChanged("DisplayType");
            }
        }

        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
