using WingmanX.Models.DeviceParameters;
using WingmanX.Models.Meters;

namespace WingmanX.ViewModels
{
    public interface IDeviceParametersModel
    {
        // contains several bit flag sets of feature enable/disable state,
        DeviceParameterInfo deviceParameterInfo { get; set; }
        // holds channel linking info
        ChannelLinkingStruct channelLinking { get; set; }

    }
}
