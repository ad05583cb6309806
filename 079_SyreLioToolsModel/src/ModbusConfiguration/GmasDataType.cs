/*
 * Modbus value kinds, numbered from zero: Coil 0, Input 1, Float 2, Long 3, HoldingRegister 4.
 */
using System.IO.Ports;
using System.Xml.Serialization;
using SyreLio.Core.Base.Elements;
using System.Resources;
using SyreLio.Core.Base.Collections;
using System.Windows;
using System.Windows.Threading;
using SyreLio.Settings.Model;

namespace SyreLio.Tools.Model.ModbusConfiguration
{
    public enum GmasDataType
    {
        Coil,
        Input,
        Float,
        Long,
        HoldingRegister,
    }

}
