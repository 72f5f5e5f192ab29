/*
 * A device state that says whether sending or receiving is allowed; Transition returns the state
 * that follows.
 */
namespace WingmanX.Models.CLink
{
    public interface ICLinkDeviceState
    {
        ICLinkDeviceState Transition(ICLinkDeviceState newState, CLinkDevice device);
        bool CanSend { get; }
        bool CanReceive { get; }
    }

}
