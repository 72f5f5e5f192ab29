/*
 * Numbers response outcomes by position, Success as 0 up to OperationFailure as 7.
 */
namespace WingmanX.Models.CLink
{
    public enum CLinkResponseCode
    {
        Success,
        CommandNotSupported,
        InvalidParameters,
        Busy,
        ParameterOutOfRange,
        NoResponse,
        CommandSpecific,
        OperationFailure
    }
}
