/*
 * Builds the text for an about screen from the app version and build, which are fixed at
 * construction, plus details of the connected device, which UpdateDeviceInfo copies into private
 * fields. AppInfo rebuilds its text on every read, so it always reflects the latest
 * UpdateDeviceInfo call. ExternalResources returns fixed text with two links.
 */
using System;
using System.Linq;

namespace WingmanX.Models
{
    public class AboutViewInfo
    {
        private const string UrlWingman = "https://www.recorder-vendor.example/product/wingman/";
        private const string UrlDownload = "https://www.recorder-vendor.example/download/";

        /// <summary>
        /// Starts as UNDEFINED, so AppInfo reports that no device is connected until
        /// UpdateDeviceInfo supplies one.
        /// </summary>
        private ProductID productID = ProductID.UNDEFINED;
        private string wingmanVersion = string.Empty;
        private string wingmanBuild = string.Empty;
        private string wmConnectVersion = string.Empty;
        private string product = string.Empty;
        private string productFirmwareVersion = string.Empty;
        private readonly string MusicModeAnchor = string.Empty;

        public AboutViewInfo(string wmVersion, string wmBuild)
        {
            wingmanBuild = wmBuild;
            wingmanVersion = wmVersion;
        }

        public bool IsInMusicMode { get; set; }

        /// <summary>
        /// Update device information 
        /// </summary>
        /// <param name="deviceInfo"></param>
        public void UpdateDeviceInfo(DeviceInfo deviceInfo)
        {
            // A null argument clears all four device fields and resets productID to UNDEFINED,
            // which makes AppInfo fall back to its no-device line.
            if (deviceInfo != null)
            {
                product = deviceInfo.ProductName;
                productFirmwareVersion = deviceInfo.DeviceFirmwareVersion;
                wmConnectVersion = deviceInfo.DongleFirmwareVersion;
                productID = deviceInfo.ProductID;
            }
            else
            {
                product = string.Empty;
                productFirmwareVersion = string.Empty;
                wmConnectVersion = string.Empty;
                productID = ProductID.UNDEFINED;
            }
        }

        public string AppInfo
        {
            get
            {
                // Only the first four characters of the version are shown, so "1.23.4" prints as
                // "1.23". A version shorter than four characters makes Substring throw
                // ArgumentOutOfRangeException.
                string appInfo = "Wingman Version " + wingmanVersion.Substring(0, 4) + "\n" +
                                 "Build: " + wingmanBuild + "\n";

                // There are three outcomes. The first group of IDs adds an optional dongle line
                // and a firmware line. The second group adds only the firmware line. Any other ID,
                // including UNDEFINED, reports that no device is connected.
                switch (productID)
                {
                    case ProductID.MIX633:
                    case ProductID.MIX664:
                    case ProductID.MIX688:
                        // When the dongle version is empty, its line is skipped and only the
                        // firmware line follows.
                        if (wmConnectVersion != string.Empty)
                        {
                            // Any version containing 1.0.00, such as 1.0.001, gets the plain
                            // label. Every other non-empty version gets the plus label.
                            if (wmConnectVersion.Contains("1.0.00"))
                            {
                                appInfo += "WM-Connect Version: " + wmConnectVersion + "\n";
                            }
                            else
                            {
                                appInfo += "WM-Connect+ Version: " + wmConnectVersion + "\n";
                            }
                        }
                        appInfo += product + " Firmware Version: " + productFirmwareVersion + "\n";
                        break;
                    case ProductID.MixPre3:
                    case ProductID.MixPre6:
                    case ProductID.MixPre10T:
                    case ProductID.MixPre10M:
                    case ProductID.MixPre3M:
                    case ProductID.MixPre6M:
                    case ProductID.MixPreII3:
                    case ProductID.MixPreII6:
                    case ProductID.MixPreII10:
                        appInfo += product + " Firmware Version: " + productFirmwareVersion + "\n";
                        break;
                    default:
                        appInfo += "No device connected.\n";
                        break;
                }
                appInfo += "© Copyright 2019 Example Audio LLC.";
                return appInfo;
            }
        }

        public string ExternalResources
        {
            get
            {
                return "For more information about Wingman visit:\n" + UrlWingman + "\n\nFor latest firmware and product user guides visit:\n" + UrlDownload;
            }
        }
    }
}
