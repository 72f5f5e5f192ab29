/*
 * Handles the reply to one Command, either normally or with a response code, under a timeout that
 * can be cancelled.
 */
using System;

namespace WingmanX.Models.CLink
{
    public interface ICLinkResponseHandler
    {
        void HandleResponse();
        void ErrorResponseHandler(CLinkResponseCode code);
        void StartTimeout(TimeSpan timeout);
        bool CancelTimeout();
        CLinkCommand Command { get; }
    }
}
