/*
 * Numbers device info items by position, but skips 4 and 5, so SerialNumber is 8 and
 * CL12SoftwareVersion is 9.
 */
namespace WingmanX.Models.CLink
{
    public enum CLDeviceInfoParameter
    {
        SoftwareVersion,
        HardwareInfo,
        ProductID,
        ProductDescription,
        TimeCodeSoftwareVersion = 6,
        CLinkProtocolVersion = 7,
        SerialNumber,
        CL12SoftwareVersion
    }
}
