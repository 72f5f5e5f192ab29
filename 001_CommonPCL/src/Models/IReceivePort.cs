/*
 * A disposable port that delivers incoming data through its DataReceived event.
 */
using System;
using WingmanX.Models.CLink;

namespace WingmanX.Models
{
    public interface IReceivePort : IDisposable
    {
        event EventHandler<CLinkDataReceivedEventArgs> DataReceived;
    }
	
}
