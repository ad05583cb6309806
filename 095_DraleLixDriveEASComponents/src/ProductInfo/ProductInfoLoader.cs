/*
 * Reads a drive's product information over a communication link and decides whether the drive can
 * be reached and whether it is in boot mode. GetProductInfo sends "WS[30]", parses the reply into
 * a GallerexProductInfo, then picks a check by hardware type: "AA[1]" polling, or "VR" with or
 * without a test for "boot" in the reply. The checks may set BootMode on that same object, and the
 * outcome comes back in the out error.
 */
using System;
using System.Threading;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;

namespace DraleLix.Drive.EASComponents.ProductInfo
{
    public static class ProductinfoLoader
    {
        /// <summary>
        /// Milliseconds passed to Thread.Sleep before the "WS[30]" retry and between "AA[1]" polls;
        /// it is public and static, so a change affects every later load.
        /// </summary>
        public static int SleepTimeout = 300;
        /// <summary>
        /// Timeout given to every command this class sends.
        /// </summary>
        public static int CommandTimeout = 500;

        /// <summary>
        /// Null comes back only for a null link, two failed "WS[30]" sends, or an unparsable reply,
        /// all as ConnectionError; after that the info object is always returned, even with
        /// ConnectionError or CriticalProblem, so callers must check error rather than test for
        /// null.
        /// </summary>
        public static GallerexProductInfo GetProductInfo(IDriveCommunication communication, out ProductInfoLoadErrors error)
        {
            if (communication == null)
            {
                error = ProductInfoLoadErrors.ConnectionError;
                return null;
            }
            IDriveErrorObject errorObject;
            string wsdResponse;
            if (!communication.SendCommandAnalyzeError("WS[30]", out wsdResponse, out errorObject, CommandTimeout))
            {
                Thread.Sleep(SleepTimeout);
                if (!communication.SendCommandAnalyzeError("WS[30]", out wsdResponse, out errorObject, CommandTimeout))
                {
                    error = ProductInfoLoadErrors.ConnectionError;
                    return null;
                }
            }
            uint wsd;
            try
            {
                wsd = DataConverter.ParseAnyFormatToUint(wsdResponse);
            }
            catch (Exception)
            {
                error = ProductInfoLoadErrors.ConnectionError;
                return null;
            }
            GallerexProductInfo info;
            GallerexProductInfo.ParseProductInfo(wsd, out info);
            string vrResponse;
            switch (info.HardwareType)
            {
                case DriveHardwareType.PlatDrive:
                    return GoldBootModeCheckNoAtml(communication, out error, info);
                case DriveHardwareType.Gold:
                    // Only IP and USB links get the "AA[1]" polling; other Gold links use the same
                    // "VR" check as PlatDrive.
                    if (IsGoldConnectionSupportATMLCommands(communication))
                        error = GoldBootModeCheck(communication);
                    else
                        return GoldBootModeCheckNoAtml(communication, out error, info);
                    // GoldBootModeCheck never touches info, so its boot result is copied onto it
                    // here.
                    if (error == ProductInfoLoadErrors.DriveInBootMode)
                        info.BootMode = true;
                    return info;
                case DriveHardwareType.SimplIQ:
                default:
                    if (!communication.SendCommandAnalyzeError("VR", out vrResponse, out errorObject, CommandTimeout))
                    {
                        // Library code 5 is reported as ConnectionError and any other send failure
                        // as boot mode; unlike GoldBootModeCheckNoAtml, a reply containing "boot"
                        // is not checked here.
                        if (errorObject.LibraryErrorCode == 5)
                            error = ProductInfoLoadErrors.ConnectionError;
                        else
                        {
                            info.BootMode = true;
                            error = ProductInfoLoadErrors.DriveInBootMode;
                        }
                    }
                    else if (String.IsNullOrWhiteSpace(vrResponse))
                    {
                        info.BootMode = true;
                        error = ProductInfoLoadErrors.DriveInBootMode;
                    }
                    else
                        error = ProductInfoLoadErrors.None;
                    return info;
            }
        }

        /// <summary>
        /// Marks info as in boot mode when the "VR" send fails with a library code other than 5, or
        /// the reply is blank or contains "boot" in any letter case; code 5 gives ConnectionError
        /// and leaves BootMode unchanged.
        /// </summary>
        private static GallerexProductInfo GoldBootModeCheckNoAtml(IDriveCommunication communication, out ProductInfoLoadErrors error, GallerexProductInfo info)
        {
            IDriveErrorObject errorObject;
            string vrResponse;
            if (!communication.SendCommandAnalyzeError("VR", out vrResponse, out errorObject, CommandTimeout))
            {
                if (errorObject.LibraryErrorCode == 5)
                    error = ProductInfoLoadErrors.ConnectionError;
                else
                {
                    info.BootMode = true;
                    error = ProductInfoLoadErrors.DriveInBootMode;
                }
            }
            else if (String.IsNullOrWhiteSpace(vrResponse))
            {
                info.BootMode = true;
                error = ProductInfoLoadErrors.DriveInBootMode;
            }
            else if (vrResponse.ToLower().Contains("boot"))
            {
                info.BootMode = true;
                error = ProductInfoLoadErrors.DriveInBootMode;
            }
            else
                error = ProductInfoLoadErrors.None;
            return info;
        }

        private static bool IsGoldConnectionSupportATMLCommands(IDriveCommunication communication)
        {
            if (communication is DriveIPCommunication || communication is DriveUSBCommunication)
                return true;
            return false;
        }

        /// <summary>
        /// Each "AA[1]" reply with bit 0 or bit 2 set counts as boot mode, exactly 10 returns None
        /// at once, and any other value counts as critical. A second send failure, consecutive or
        /// not, gives ConnectionError, and a failed send retries without sleeping. The table below
        /// ends the loop within three successful replies.
        /// </summary>
        private static ProductInfoLoadErrors GoldBootModeCheck(IDriveCommunication communication)
        {
            IDriveErrorObject errorObject;
            int connectionErrorCounter = 0, bootModeCounter = 0, criticalError = 0;
            string aaResponse;

            while (true)
            {
                if (!communication.SendCommandAnalyzeError("AA[1]", out aaResponse, out errorObject, CommandTimeout))
                {
                    connectionErrorCounter++;
                    if (connectionErrorCounter >= 2)
                        return ProductInfoLoadErrors.ConnectionError;
                    continue;
                }

                uint i = StringConverter.HexToDecimal(aaResponse);
                System.Collections.BitArray myBitArray = new System.Collections.BitArray(new int[] { (int)i });
                if (myBitArray.Get(0) || myBitArray.Get(2))
                    bootModeCounter++;
                else
                {
                    if (i == 10)
                        return ProductInfoLoadErrors.None;
                    criticalError++;
                }


                if (criticalError == 0 && bootModeCounter == 2)
                    return ProductInfoLoadErrors.DriveInBootMode;
                if (criticalError == 1 && bootModeCounter == 2)
                    return ProductInfoLoadErrors.DriveInBootMode;
                if (criticalError == 3)
                    return ProductInfoLoadErrors.CriticalProblem;
                if (criticalError == 2 && bootModeCounter == 1)
                    return ProductInfoLoadErrors.CriticalProblem;
                // Trace: replies 8 then 1 leave one critical and one boot reply with i equal to 1,
                // so polling goes on and a further 1 gives DriveInBootMode, while 8 then 5 gives
                // CriticalProblem.
                if (criticalError == 1 && bootModeCounter == 1 && i != 1 && i != 4)
                    return ProductInfoLoadErrors.CriticalProblem;

                Thread.Sleep(SleepTimeout);
            }
        }
    }
}
