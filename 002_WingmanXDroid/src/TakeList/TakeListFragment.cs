/*
 * Lists every take as a TakeListRow inside a pull-to-refresh table and tracks which take is
 * selected. The selected handle lives in DroidApp.Instance.SelectedTakelistTakeHandle, and each
 * selection is passed on through the UpdateTakeTable delegate so another view can show that take.
 * View models are attached in OnStart and cleared in OnStop. The TakeListViewModel setter hooks
 * list events, which rebuild the table or update single rows. Rows are found by their take handle
 * used as a Java Integer tag, and takeListRowTags keeps the handles currently shown.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using WingmanX.Models;
using WingmanX.Models.TakeList;
using WingmanX.Models.Transport;
using WingmanX.ViewModels;

namespace WingmanX.Droid.TakeList
{
    public class TakeListFragment : Android.Support.V4.App.Fragment

    {
        internal TableLayout takeListTable;
        /// <summary>
        /// Its spinner is started on list changes and on pull, and stopped when updates complete or
        /// when a reload cannot start.
        /// </summary>
        internal SwipeRefreshLayout refresher;

        private IConnectionViewModel connectionViewModel;
        private ITransportViewModel transportViewModel;
        private ITakeListViewModel takeListViewModel;

        /// <summary>
        /// A list of all the handles in the take list.
        /// </summary>
        private List<uint> takeListRowTags;

        /// <summary>
        /// A delegate that updates the  take information when a new take is selected.
        /// </summary>
        public Action<uint, bool> UpdateTakeTable;


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.take_list_fragment, container, false);
            // Weight 0.38 pairs with the 0.62 used by TakeEntryFragment to split the parent's
            // width.
            LinearLayout.LayoutParams listLayoutParams = new LinearLayout.LayoutParams(1, ViewGroup.LayoutParams.MatchParent)
            {
                Weight = .38f
            };
            view.LayoutParameters = listLayoutParams;

            takeListTable = view.FindViewById<TableLayout>(Resource.Id.take_list_table);
            takeListTable.SetBackgroundColor(DroidApp.dimLight);
            refresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.take_list_refresher);

            // Must exist before OnStart, because refreshTakeList and updateSelectedTake iterate
            // it.
            takeListRowTags = new List<UInt32>();

            return view;
        }

        public override void OnStart()
        {
            base.OnStart();
            // The TakeListViewModel setter already runs refreshTakeList, but the connection view
            // model is still unset at that point, so that pass leaves the table empty; the
            // explicit refresh below, after all three are assigned, fills it.
            TakeListViewModel = AppState.Instance.TakeListViewModel;
            TransportViewModel = AppState.Instance.TransportViewModel;
            ConnectionViewModel = AppState.Instance.ConnectionViewModel;

            // A stored handle of 0 means nothing is selected yet, so the selection defaults to the
            // next take.
            if (TakeListViewModel != null && DroidApp.Instance.SelectedTakelistTakeHandle == 0)
            {
                DroidApp.Instance.SelectedTakelistTakeHandle = TakeListViewModel.TakeList.NextTake().TakeHandle;
            }

            refreshTakeList();
            // Subscribed here and removed in OnStop, so the handler is attached once per start.
            refresher.Refresh += forceRefresh;
            updateSelectedTake(DroidApp.Instance.SelectedTakelistTakeHandle, false);
        }

        public override void OnStop()
        {
            base.OnStop();
            refresher.Refresh -= forceRefresh;
            refresher.Refreshing = false;
            refresher.DestroyDrawingCache();
            refresher.ClearAnimation();
            // Nulling through the setter detaches the three take list event handlers.
            TakeListViewModel = null;
            TransportViewModel = null;
            ConnectionViewModel = null;
        }

        /// <summary>
        /// Pull-to-refresh handler. When a reload starts, the spinner is left running for
        /// takeListUpdatesComplete to stop; in every other case it is stopped at once.
        /// </summary>
        private void forceRefresh(object sender, EventArgs e)
        {

            if (isConnected)
            {
                if (TakeListViewModel != null)
                {
                    TakeListViewModel.ForceReload();
                    return;
                }
                if (refresher != null)
                {
                    refresher.Refreshing = false;
                }
            }
            else
            {
                if (refresher != null)
                {
                    refresher.Refreshing = false;
                }
            }
        }

        /// <summary>
        /// Marks only the row whose handle matches as selected and reports that handle through
        /// UpdateTakeTable. If the take list has no take with this handle, the selection falls back
        /// to the next take by calling itself with that handle; otherwise the handle is stored as
        /// the app-wide selection. Each TakeListRow receives this method as its selection callback.
        /// </summary>
        private void updateSelectedTake(UInt32 handle, bool showOnPhone)
        {


            foreach (uint rowHandle in takeListRowTags)
            {
                // Tags are compared by Java equality, so a new Integer with the same value finds
                // the row.
                TakeListRow tRow = (TakeListRow)takeListTable.FindViewWithTag(new Java.Lang.Integer((int)rowHandle));
                if (rowHandle != handle)
                {
                    tRow.IsSelected = false;
                }
                else
                {
                    tRow.IsSelected = true;
                    if (UpdateTakeTable != null)
                    {
                        UpdateTakeTable(handle, showOnPhone);
                    }
                }
            }

            if (TakeListViewModel != null && TakeListViewModel.TakeList.GetTakeByHandle(handle) == null)
            {
                DroidApp.Instance.SelectedTakelistTakeHandle = TakeListViewModel.TakeList.NextTake().TakeHandle;
                updateSelectedTake(DroidApp.Instance.SelectedTakelistTakeHandle, false);
            }
            else
            {
                DroidApp.Instance.SelectedTakelistTakeHandle = handle;
            }
        }

        /// <summary>
        /// Updates the row of a changed take in place; a handle without a row means the list is out
        /// of date, so the whole table is rebuilt.
        /// </summary>
        private void takeParameterChanged(object sender, TakeParameterChangeArgs e)
        {
            if (takeListTable == null)
            {
                return;
            }

            TakeListRow row = (TakeListRow)takeListTable.FindViewWithTag(new Java.Lang.Integer((int)e.takeHandle));
            if (row != null)
            {
                row.RowTake = TakeListViewModel.TakeList.GetTakeByHandle(e.takeHandle);
            }
            else
            {
                refreshTakeList();
            }
        }


        void takeUpdatesFinished(object sender, EventArgs e)
        {
            if (refresher != null)
            {
                refresher.Refreshing = false;
            }
        }

        /// <summary>
        /// Shows the spinner while the table is rebuilt; takeListUpdatesComplete stops it.
        /// </summary>
        void takeListChanged(object sender, EventArgs e)
        {
            if (refresher != null)
            {
                refresher.Refreshing = true;
            }
            refreshTakeList();
        }

        /// <summary>
        /// Rebuilds all rows from scratch and leaves the table empty when disconnected. The first
        /// two rows get the indicator set, and the stored selection is applied again so the rebuilt
        /// rows show it.
        /// </summary>
        private void refreshTakeList()
        {
            takeListTable.RemoveAllViews();
            takeListRowTags.Clear();

            if (!isConnected)
            {
                return;
            }

            for (int t = 0; t < TakeListViewModel.TakeList.Count; t++)
            {
                TakeListRow row = new TakeListRow(Context, TakeListViewModel.TakeList.GetTakeByIndex(t), updateSelectedTake);
                takeListRowTags.Add(TakeListViewModel.TakeList.GetTakeByIndex(t).TakeHandle);

                if (t < 2)
                {
                    row.SetIndicator(true);
                }


                TableLayout.LayoutParams paramsExample = new TableLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                paramsExample.SetMargins(0, 0, 0, 1);
                takeListTable.AddView(row, paramsExample);
            }
            updateSelectedTake(DroidApp.Instance.SelectedTakelistTakeHandle, false);
        }

        /// <summary>
        /// Stops the spinner and rebuilds the table, unless the view has not been created yet.
        /// </summary>
        void takeListUpdatesComplete(object sender, EventArgs e)
        {
            if (refresher != null)
            {
                refresher.Refreshing = false;
            }

            if (takeListTable == null)
            {
                return;
            }

            refreshTakeList();
        }


        private bool isConnected
        {
            get
            {
                return connectionViewModel != null &&
                       connectionViewModel.ConnectionStatus == ConnectionStatus.Connected;
            }
        }

        public IConnectionViewModel ConnectionViewModel
        {
            get
            {
                return connectionViewModel;
            }

            set
            {
                connectionViewModel = value;
            }
        }

        public ITransportViewModel TransportViewModel
        {
            get
            {
                return transportViewModel;
            }

            set
            {
                transportViewModel = value;
            }
        }

        public ITakeListViewModel TakeListViewModel
        {
            get
            {
                return takeListViewModel;
            }

            set
            {
                // Detaches the old view model's three handlers before attaching the new one's,
                // then rebuilds the table from the new source.
                if (takeListViewModel != null)
                {
                    takeListViewModel.TakeListChanged -= takeListChanged;
                    takeListViewModel.TakeParameterChanged -= takeParameterChanged;
                    takeListViewModel.TakeListUpdatesComplete -= takeListUpdatesComplete;
                }

                takeListViewModel = value;

                if (takeListViewModel != null)
                {
                    takeListViewModel.TakeListChanged += takeListChanged;
                    takeListViewModel.TakeParameterChanged += takeParameterChanged;
                    takeListViewModel.TakeListUpdatesComplete += takeListUpdatesComplete;
                    refreshTakeList();
                }
            }
        }
    }

}
