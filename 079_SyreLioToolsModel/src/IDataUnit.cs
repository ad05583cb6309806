/*
 * Defines the data-unit contracts. IDataUnit is a tree node whose value is read and written as
 * object and filled from an array. IModbusDataUnit adds an address, a Modbus data type, a typed
 * parent, a sub-container and a child alias. ISubDataContainer exposes its items and lets its
 * value-changed handler be removed.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Xml.Serialization;
using SyreLio.Core.Base.Elements;
using System.Collections;
using System.Resources;
using SyreLio.Core.Base.Collections;
using System.Windows;
using System.Windows.Threading;
using SyreLio.Settings.Model;

namespace SyreLio.Tools.Model
{
    public interface IValueFiller
    {
        void FillValues(Array arr);
    }

    public interface IDataUnit :  IChildrenContainer, IValueFiller
    {
        object GetValue();
        void SetValue(object value);
    }

    public interface IModbusDataUnit : IDataUnit, IChildrenContainer, IValueFiller
    {
        int Adress { get; set; }

        ModbusConfiguration.GmasDataType DataType { get; set; }

        IModbusDataUnit Parent { get; set; }

        ISubDataContainer SubContainer { get; set; }

        string ChildAlias { get; set; }
    }

    public interface ISubDataContainer : IValueFiller
    {
        IDataUnit Parent { get; }

        IList GetSubData();

        void RemoveValueChangedHandler();

    }

}
