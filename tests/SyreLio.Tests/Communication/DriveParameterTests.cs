using System;
using System.Linq;
using System.Net;
using DeviceUdpLocator;
using DraleLix.Drive.EASComponents.Locator;
using DriveStandIn;
using SyreLio.Communication.Base;
using SyreLio.Communication.Drive;
using Xunit;

namespace SyreLio.Tests.Communication
{
    public class DriveParameterTests
    {
        static ISingleAxisCommunication Connect(DriveListener drive)
        {
            var info = CommunicationInfo.CreateIPGWCommunicationInfo("127.0.0.1", "127.0.0.1", drive.Port.ToString());
            return (ISingleAxisCommunication)SingleAxisCommunicationFactory.GetInstance().CreateCommunication(info);
        }

        [Fact]
        public void WritesADriveParameterAndReadsItBack()
        {
            using (var drive = new DriveListener(0, DriveListener.DefaultSerialNumber))
            using (var comm = Connect(drive))
            {
                Assert.True(comm.IsOnline());
                Assert.True(comm.SendCommandCheckErr("KP[2]=37", out string response, out string error, 1000));
                Assert.True(comm.SendCommandCheckErr("KP[2]", out response, out error, 1000));
                Assert.Equal("37", response);
            }
        }

        [Fact]
        public void AnUnknownCommandGivesTheDriveErrorText()
        {
            using (var drive = new DriveListener(0, DriveListener.DefaultSerialNumber))
            using (var comm = Connect(drive))
            {
                Assert.False(comm.SendCommandCheckErr("QZ", out string response, out string error, 1000));
                Assert.True(comm.SendCommandCheckErr("EC", out string code, out string ecError, 1000));
                Assert.StartsWith("Drive error " + code + ":", error);
            }
        }

        [Fact]
        public void DiscoveryListsTheRunningDrive()
        {
            using (var drive = new DriveListener(0, "4711"))
            {
                string port = Environment.GetEnvironmentVariable(UdpLocator.PortVariable);
                Environment.SetEnvironmentVariable(UdpLocator.PortVariable, drive.Port.ToString());
                try
                {
                    var found = DriveLocator.GetUDPDevices().Single(d => d.Key == "4711");
                    Assert.Equal(IPAddress.Loopback, found.Value.IPCommInfo.Address);
                    Assert.Equal(DriveListener.DeviceType, found.Value.DeviceType);
                }
                finally { Environment.SetEnvironmentVariable(UdpLocator.PortVariable, port); }
            }
        }
    }
}
