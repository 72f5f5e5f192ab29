using System;
using WingmanX.Models;
using WingmanX.Models.TakeList;
using WingmanX.Models.DynLists;

namespace WingmanX.ViewModels
{
    public interface ITakeListViewModel
    {
        TakeListInfo TakeList { get; }
        int LastSelectedRow { get; set; }
        event EventHandler<EventArgs> TakeListChanged;

        // This event is fired when any single take settings is updated. It is also fired
        // when the Session TakeList dat source is completely reset.
        event EventHandler<TakeParameterChangeArgs> TakeParameterChanged;

        // fired when a TakeList update request triggered by CLinkAPI.UpdateTakeList() completes.
        // The current take will have its circle/false status updated if false take.
        event EventHandler TakeListUpdatesComplete;

        /// <summary>
        /// These Trigger methods let other code raise the matching events from outside the view
        /// model.
        /// </summary>
        void TriggerTakeListChanged(EventArgs e);
        void TriggerTakeParameterChanged(TakeParameterChangeArgs paramArgs);
        void TriggerTakeListUpdatesComplete();
        void TriggerDynSettingsListChanged(DynSettingsListChangedArgs args);
        void ForceReload();
    }
}
