/*
 * Describes one recorder. Its Bluetooth id and advertised name are fixed when the object is
 * constructed. Product, serial number, firmware versions and discovery bookkeeping are filled in
 * later through settable properties. The product id decides the display name, the family checks
 * (6-series or MixPre) and which features count as supported, while AdvertisementEquals decides
 * whether two advertisements come from the same recorder. Two small EventArgs types carry a
 * DeviceInfo or a ConnectionStatus to event handlers.
 */
using System;

namespace WingmanX.Models
{
    /// <summary>
    /// A recorder as seen in its advertisement and, once connected, as it reports itself.
    /// </summary>
    public class DeviceInfo
    {
        public DeviceInfo(Guid id, string name)
        {
            BTDeviceID = id;
            Name = name;
        }

        public Guid BTDeviceID { get; }
        public string Name { get; }
        public ProductID ProductID { get; set; } = ProductID.UNDEFINED;
        public string SerialNumber { get; set; }
        public string DeviceFirmwareVersion { get; private set; } = string.Empty;
        public string DongleFirmwareVersion { get; set; } = string.Empty;
        public string CL12FirmwareVersion { get; set; } = string.Empty;
        public DateTime LastSeen { get; set; }
        public bool CheckingForStale { get; set; }
        public bool SeenBefore { get; set; }

        public void SetDeviceFirmwareVersion(byte major, byte minor)
        {
            // The minor number is padded to two digits: major 1 and minor 5 give "1.05", and minor
            // 12 gives "1.12".
            DeviceFirmwareVersion = string.Format("{0}.{1:D2}", major, minor);
        }

        public string ProductName
        {
            get
            {
                switch (ProductID)
                {
                    case ProductID.T788: return "788T";
                    case ProductID.MIX633: return "633";
                    case ProductID.MIX664: return "664";
                    case ProductID.MIX688: return "688";
                    case ProductID.MixPre3: return "MixPre-3";
                    case ProductID.MixPre6: return "MixPre-6";
                    case ProductID.MixPre10T: return "MixPre-10T";
                    case ProductID.MixPre10M: return "MixPre-10M";
                    case ProductID.MixPre3M: return "MixPre-3M";
                    case ProductID.MixPre6M: return "MixPre-6M";
                    case ProductID.MixPreII3: return "MixPre-3 II";
                    case ProductID.MixPreII6: return "MixPre-6 II";
                    case ProductID.MixPreII10: return "MixPre-10 II";
                    default: return "Unknown";
                }
            }
        }

        public string DisplayName
        {
            // Without an advertised name the product name and serial are used instead, as in
            // "MixPre-6 " followed by the serial; a null serial leaves just the product name and a
            // trailing space.
            get { return string.IsNullOrEmpty(Name) ? ProductName + " " + SerialNumber : Name; }
        }

        /// <summary>
        /// True when both advertise the same recorder (product and serial number; the Bluetooth id when no serial is known yet).
        /// </summary>
        public bool AdvertisementEquals(DeviceInfo other)
        {
            if (other == null) return false;
            // Serial numbers are compared only when both sides know one. Otherwise the Bluetooth
            // id decides, so a device with a serial matches one without a serial only when their
            // ids are equal.
            if (string.IsNullOrEmpty(SerialNumber) || string.IsNullOrEmpty(other.SerialNumber)) return BTDeviceID == other.BTDeviceID;
            return ProductID == other.ProductID && SerialNumber == other.SerialNumber;
        }

        public bool IsSupported => Is6Series() || IsMixPre();

        public bool IsMultiChannelLinkingSupported =>
            ProductID == ProductID.MixPre10T || ProductID == ProductID.MixPre10M || ProductID == ProductID.MixPreII10;

        public bool IsMixPre() => IsMixPre(ProductID);

        public bool Is6Series() => Is6Series(ProductID);

        public bool IsSoundReportSupported() => IsSupported;

        /// <summary>
        /// A CL-12 counts as connected only on a 6-series recorder that has reported a non-empty
        /// CL-12 firmware version.
        /// </summary>
        public bool IsCL12Connected() => Is6Series() && !string.IsNullOrEmpty(CL12FirmwareVersion);

        /// <summary>
        /// This is a range test on the enum values, so it counts every ProductID whose value lies
        /// between MixPre3 and MixPreII10 as a MixPre; a new member given a value in that range
        /// would count as one too.
        /// </summary>
        public static bool IsMixPre(ProductID id) => id >= ProductID.MixPre3 && id <= ProductID.MixPreII10;

        public static bool Is6Series(ProductID id) => id == ProductID.MIX633 || id == ProductID.MIX664 || id == ProductID.MIX688;
    }

    public class DeviceInfoChangedEventArgs : EventArgs
    {
        public DeviceInfoChangedEventArgs(DeviceInfo deviceInfo)
        {
            DeviceInfo = deviceInfo;
        }

        public DeviceInfo DeviceInfo { get; }
    }

    public class ConnectionStatusChangedEventArgs : EventArgs
    {
        public ConnectionStatusChangedEventArgs(ConnectionStatus connectionStatus)
        {
            ConnectionStatus = connectionStatus;
        }

        public ConnectionStatus ConnectionStatus { get; }
    }
}
