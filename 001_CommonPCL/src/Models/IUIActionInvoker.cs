using System;

namespace WingmanX.Models
{
    public interface IUIActionInvoker
    {
        // added to support listeners whose properties are bound to a UI component,
        // where those properties are written on another thread

        void Invoke(Action action);                   
    }
}
