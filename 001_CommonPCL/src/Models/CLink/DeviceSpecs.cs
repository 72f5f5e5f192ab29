/*
 * Reads the connected recorder's product from the app's connection state, giving UNDEFINED when
 * there is no device info.
 */
namespace WingmanX.Models.CLink
{
    public static class DeviceSpecs
    {
        // the product of the connected recorder
        public static ProductID GetProductID()
        {
            var deviceInfo = AppState.Instance?.ConnectionViewModel?.DeviceInfo;
            return deviceInfo == null ? ProductID.UNDEFINED : deviceInfo.ProductID;
        }
    }
}
