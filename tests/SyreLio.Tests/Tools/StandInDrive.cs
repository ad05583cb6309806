using System.Collections.Generic;
using System.IO;
using DraleLix.Drive.EASComponents.Personality;
using DraleLix.Drive.EASComponents.ProductInfo;
using DriveStandIn;
using SyreLio.Communication.Base;
using SyreLio.Communication.Drive;
using SyreLio.Core.Model;
using SyreLio.Settings.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using Xunit;

namespace SyreLio.Tests.Tools
{
    /// <summary>
    /// A Gold drive of the stand-in, connected as ConnectSingleAxisTargetAction's worker does it
    /// (connect, product info, personality): the action itself waits on its loading window, which
    /// is WPF and can't open under Mono. The personality is the one UploadsAndDownloadsTests gives
    /// the same drive version (the repository keeps the first it reads).
    /// </summary>
    static class StandInDrive
    {
        const string Personality = "<ROOT><version>1.0.0.0</version><version.h>struct CUserParameters\n{\n" +
            "int32 AC; // Code=AC, Edit=Yes, View=Yes\nint32 SP; // Code=SP, Edit=Yes, View=Yes\nint32 CA[71]; // Code=CA, Edit=Yes, View=Yes\n" +
            "float CL[3]; // Code=CL, Edit=Yes, View=Yes\nint32 DC; // Code=DC, Edit=Yes, View=Yes\nint32 SD; // Code=SD, Edit=Yes, View=Yes\n" +
            "int32 UM; // Code=UM, Edit=Yes, View=Yes\n};\nenum EUnused\n{\n};\n" +
            "</version.h><Text_10>1, Unknown command</Text_10></ROOT>";

        public static SingleAxisTargetModel Connect(string name, DriveListener listener)
        {
            if (EASApplicationContext.Instance.ExtraParamsModel == null)
                EASApplicationContext.Instance.ExtraParamsModel = new ExtraPersonalityParamsModel();
            if (EASApplicationContext.Instance.ExtraGoldTextualParamsModel == null)
                EASApplicationContext.Instance.ExtraGoldTextualParamsModel = new ExtraGoldTextualParamsModel { ExtraGoldTextualParams = new Dictionary<string, string>() };
            var drive = new SingleAxisTargetModel(name)
            {
                TargetType = TargetType.DriveNG,
                CommunicationInfo = CommunicationInfo.CreateIPGWCommunicationInfo("127.0.0.1", "127.0.0.1", listener.Port.ToString())
            };
            Assert.True(drive.Connect());
            ProductInfoLoadErrors loaded;
            drive.ProductInfo = ((ISingleAxisCommunication)drive.Communication).GetProductInfo(out loaded);
            File.WriteAllText(PersonalityUtils.GetPersonalityFilePath(drive), Personality);
            ((SingleAxisCommunication)drive.Communication).DriveConnection.PersonalityModel = (DrivePersonalityModel)PersonalitiesRepository.Instance.GetPersonality(drive);
            return drive;
        }

        /// <summary>The drive's answer to a read of <paramref name="name"/>.</summary>
        public static string Read(SingleAxisTargetModel drive, string name)
        {
            string response, error;
            Assert.True(drive.SendCommandCheckErr(name, out response, out error, 1000));
            return response;
        }
    }
}
