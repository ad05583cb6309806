/*
 * Holds the column list and device range the Maestro Status Viewer shows, and saves or loads them
 * as XML files. Constructors take values directly or copy another instance, giving the copy its
 * own column list. Default columns come from resource header strings, with port columns added for
 * EtherCAT targets.
 */
using System;
using System.Collections.Generic;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Base.Extensions;
using SyreLio.MaestroStatusViewer.ViewModel.Properties;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.MaestroStatusViewer.ViewModel.Settings
{
    /// <summary>
    /// The Maestro Status Viewer settings.
    /// </summary>
    [Serializable]
    public class MaestroStatusViewerSettings
    {
        #region Constructor
        
        /// <summary>
        /// Starts with an empty column list and zero for both device values, unlike the defaults of
        /// 1 used by the other constructors.
        /// </summary>
        public MaestroStatusViewerSettings() : this(new List<string>(), 0, 0)
        {
        }

        /// <summary>
        /// Stores the given list reference without copying it, so later changes the caller makes to
        /// that list show up here.
        /// </summary>
        public MaestroStatusViewerSettings(List<string> columns, uint startingDeviceNumber = 1, uint numberOfDevices = 1)
        {
            Columns = columns;
            NumberOfDevices = numberOfDevices;
            StartingDeviceNumber = startingDeviceNumber;
        }

        public MaestroStatusViewerSettings(MaestroStatusViewerSettings settings) 
        {
            Columns = new List<string>();
            // A null source falls back to starting device 1 and one device with an empty column
            // list.
            if (settings == null)
            {
                NumberOfDevices = 1;
                StartingDeviceNumber = 1;
            }
            else
            {
                NumberOfDevices = settings.NumberOfDevices;
                StartingDeviceNumber = settings.StartingDeviceNumber;
                Columns = (List<string>)settings.CloneColumns();
            }
        }

        #endregion

        #region Properties

        public uint StartingDeviceNumber
        {
            get;
            set;
        }

        public uint NumberOfDevices
        {
            get;
            set;
        }

        public List<string> Columns
        {
            get;
            set;
        }

        public int ColumnsCount
        {
            // A null list counts as zero columns, so callers need not check for null.
            get { return Columns == null ? 0 : Columns.Count; }
        }

        #endregion
        
        #region Serialization

        public bool Serialize(string filePath)
        {
            return Serialize(this, filePath);
        }

        public static bool Serialize(MaestroStatusViewerSettings settings, string filePath)
        {
            return XmlSerializerEx<MaestroStatusViewerSettings>.SerializeObject(settings, filePath);
        }
        
        public static MaestroStatusViewerSettings Deserialize(string filePath)
        {
            return XmlSerializerEx<MaestroStatusViewerSettings>.DeserializeObject(filePath);
        }
        #endregion

        #region Public methods

        public IList<string> CloneColumns()
        {
            // A null list yields a new empty list instead of null.
            return Columns == null ? new List<string>() : Columns.Clone();
        }

        public bool IsSameColumns(List<string> columns)
        {
            // A null list on either side counts as different, even when both are null.
            if (columns == null || Columns == null)
            {
                return false;
            }
            int count = columns.Count;
            if (count != ColumnsCount)
            {
                return false;
            }

            // Order matters: the same headers in another order, such as [A, B] against [B, A],
            // fail at index 0.
            for (int i = 0; i < count; i++)
            {
                if (columns[i] != Columns[i])
                {
                    return false;
                }
            }
            return true;
        }

        #endregion
        public static List<string> GetDefaultColumns(MaestroTargetModel maestro)
        {
            var columns = new List<string>()
            {
                Properties.Resources.DeviceNumberHeader,
                Properties.Resources.DeviceNameHeader,
                Properties.Resources.PlcStatusHeader,
                Properties.Resources.MotorStatusHeader,
                Properties.Resources.MotionStatusHeader,
                Properties.Resources.ActualPositionHeader,
                Properties.Resources.ActualVelocityHeader,
                Properties.Resources.ActiveCurrentHeader
            };
            // EtherCAT Maestros get input and output port columns appended, giving ten columns
            // instead of eight; a null model gets the base eight.
            if (maestro != null && maestro.IsEthercatMaestro())
            {
                columns.Add(Properties.Resources.InputPortHeader);
                columns.Add(Properties.Resources.OutputPortHeader);
            }
            return columns;
        }
    }
}
