// Stand-in for Android (Mono.Android / Support library) used to run the app on this machine: Android.App and the Support fragments.
// The host drives the lifecycle calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Host;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
    }

    public partial class Application : ContextWrapper
    {
        public Application() { }
        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The running application (the host's).</summary>
        public static Context Context => AndroidHost.Current?.AppContext;

        public virtual void OnCreate() { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
    }

    public partial class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() { }
        protected ContextThemeWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public partial class Activity : ContextThemeWrapper
    {
        Window window;

        public Activity() { }
        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal void Attach(Intent intent)
        {
            AttachBaseContext(new ContextImpl());
            window = new Window(this, GetType().Name);
            Intent = intent;
        }

        public Window Window => window;
        public Intent Intent { get; set; }
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public Application Application => Host.App;
        public View CurrentFocus => window?.FocusedView;
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }

        public virtual void SetContentView(int layoutResID)
        {
            window.ContentParent.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, window.ContentParent, true);
        }
        public virtual void SetContentView(View view) => window.SetContentView(view, null);

        public View FindViewById(int id) => window.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)window.FindViewById(id);

        public void RunOnUiThread(Action action)
        {
            if (Host.IsUiThread) action(); else Host.Post(action, 0);
        }

        /// <summary>
        /// Only hands the intent to the host to record; unlike Android, no activity is started.
        /// </summary>
        public override void StartActivity(Intent intent) => Host.RecordIntent(intent);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnBackPressed() => Finish();

        public void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            Host.Post(() => Host.FinishActivity(this), 0);
        }

        // ---- called by the host, in Android's order; fragments follow their activity ----
        internal void PerformCreate(Bundle savedInstanceState) { OnCreate(savedInstanceState); FragmentsTo(FragmentStates.Created); }
        internal void PerformStart() { OnStart(); FragmentsTo(FragmentStates.Started); }
        internal void PerformRestart() => OnRestart();
        internal void PerformResume() { OnResume(); FragmentsTo(FragmentStates.Resumed); }
        internal void PerformPause() { FragmentsTo(FragmentStates.Started); OnPause(); }
        internal void PerformStop() { FragmentsTo(FragmentStates.ActivityCreated); OnStop(); }
        internal void PerformDestroy() { FragmentsTo(FragmentStates.Initializing); OnDestroy(); IsDestroyed = true; }
        internal void PerformSaveInstanceState(Bundle outState) { OnSaveInstanceState(outState); SaveFragments(); }
        internal virtual void FragmentsTo(int state) { }
        internal virtual void SaveFragments() { }
    }

    internal static class FragmentStates
    {
        public const int Initializing = 0, Created = 1, ActivityCreated = 2, Started = 3, Resumed = 4;
    }

    /// <summary>A dialog's own window, shown by the host on top of the activity.</summary>
    public partial class Dialog : Java.Lang.Object, IDialogInterface
    {
        bool created;

        public Dialog(Context context) : this(context, 0) { }
        /// <summary>
        /// themeResId is ignored in this stub, while Android applies that theme to the dialog.
        /// </summary>
        public Dialog(Context context, int themeResId)
        {
            Context = context;
            Window = new Window(context, GetType().Name);
        }

        public Context Context { get; }
        public Window Window { get; }
        public bool IsShowing { get; private set; }
        internal bool Cancelable { get; private set; } = true;
        internal string TitleText { get; private set; }
        public View CurrentFocus => Window.FocusedView;

        public void SetCancelable(bool flag) => Cancelable = flag;
        public virtual void SetTitle(string title) => TitleText = title;
        public void SetContentView(View view) => Window.SetContentView(view, null);
        public View FindViewById(int id) => Window.FindViewById(id);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }
        public virtual void OnBackPressed() { if (Cancelable) Cancel(); }

        public void Create()
        {
            if (created) return;
            created = true;
            OnCreate(null);
        }

        public void Show()
        {
            var host = Context.Host;
            if (!host.IsUiThread) throw new Android.Util.AndroidRuntimeException("Can't create handler inside thread that has not called Looper.prepare()");
            if (IsShowing) return;
            Create();
            OnStart();
            IsShowing = true;
            host.AddDialog(this);
            Window.Attach();
        }

        public void Dismiss()
        {
            var host = Context.Host;
            if (!host.IsUiThread) { host.Post(Dismiss, 0); return; }
            if (!IsShowing) return;
            IsShowing = false;
            Window.Detach();
            host.RemoveDialog(this);
            OnStop();
        }

        /// <summary>
        /// In this stub Cancel only dismisses. Android's Cancel also calls a registered cancel
        /// listener.
        /// </summary>
        public void Cancel()
        {
            Dismiss();
        }

    }

    public partial class AlertDialog : Dialog
    {
        string message;
        View view;
        readonly SortedDictionary<int, (string text, EventHandler<DialogClickEventArgs> handler)> buttons = new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>)>();
        readonly Dictionary<int, Button> buttonViews = new Dictionary<int, Button>();
        string[] items;
        bool[] checkedItems;
        EventHandler<DialogMultiChoiceClickEventArgs> multiChoice;
        TextView titleView, messageView;

        protected AlertDialog(Context context) : this(context, 0) { }
        protected AlertDialog(Context context, int themeResId) : base(context, themeResId) { }

        public override void SetTitle(string title)
        {
            base.SetTitle(title);
            if (titleView != null) { titleView.Text = title; titleView.Visibility = string.IsNullOrEmpty(title) ? ViewStates.Gone : ViewStates.Visible; }
        }

        public void SetMessage(string message)
        {
            this.message = message;
            if (messageView != null) messageView.Text = message;
        }

        public void SetView(View view) => this.view = view;

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => buttons[whichButton] = (text, handler);


        internal void SetMultiChoiceItems(string[] items, bool[] checkedItems, EventHandler<DialogMultiChoiceClickEventArgs> handler)
        {
            this.items = items; this.checkedItems = checkedItems; multiChoice = handler;
        }

        /// <summary>Title, message, custom view, check items and buttons (neutral, negative, positive) in one column; the custom view gets the height the others leave.</summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var content = new LinearLayout(Context) { Orientation = Android.Widget.Orientation.Vertical };
            titleView = new TextView(Context) { Id = Android.Resource.Id.Title, Text = TitleText };
            if (string.IsNullOrEmpty(TitleText)) titleView.Visibility = ViewStates.Gone;
            content.AddView(titleView);
            messageView = new TextView(Context) { Id = Android.Resource.Id.Message, Text = message };
            if (message == null) messageView.Visibility = ViewStates.Gone;
            content.AddView(messageView);
            if (view != null)
            {
                (view.Parent as ViewGroup)?.RemoveView(view);
                content.AddView(view, new LinearLayout.LayoutParams(view.LayoutParameters ?? new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)) { Weight = 1 });   // the height that title and buttons leave
            }
            if (items != null)
                for (int i = 0; i < items.Length; i++)
                {
                    int which = i;
                    var box = new CheckBox(Context) { Text = items[i], Checked = checkedItems != null && checkedItems[i] };
                    box.CheckedChange += (s, e) =>
                    {
                        if (checkedItems != null) checkedItems[which] = e.IsChecked;
                        multiChoice?.Invoke(this, new DialogMultiChoiceClickEventArgs(which, e.IsChecked));
                    };
                    content.AddView(box);
                }
            if (buttons.Count > 0)
            {
                var bar = new LinearLayout(Context) { Orientation = Android.Widget.Orientation.Horizontal };
                foreach (int which in new[] { (int)DialogButtonType.Neutral, (int)DialogButtonType.Negative, (int)DialogButtonType.Positive })
                {
                    if (!buttons.TryGetValue(which, out var b)) continue;
                    var button = new Button(Context) { Text = b.text, Id = which == -1 ? Android.Resource.Id.Button1 : which == -2 ? Android.Resource.Id.Button2 : Android.Resource.Id.Button3 };
                    button.Click += (s, e) =>
                    {
                        b.handler?.Invoke(this, new DialogClickEventArgs(which));
                        Dismiss();
                    };
                    buttonViews[which] = button;
                    bar.AddView(button);
                }
                content.AddView(bar);
            }
            SetContentView(content);
        }

        public partial class Builder : Java.Lang.Object
        {
            readonly int theme;
            string title, message;
            bool cancelable = true;
            string[] items;
            bool[] checkedItems;
            EventHandler<DialogMultiChoiceClickEventArgs> multiChoice;
            readonly Dictionary<int, (string, EventHandler<DialogClickEventArgs>)> buttons = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

            public Builder(Context context) : this(context, 0) { }
            public Builder(Context context, int themeResId) { Context = context; theme = themeResId; }

            public Context Context { get; }
            public Builder SetTitle(string title) { this.title = title; return this; }
            public Builder SetMessage(string message) { this.message = message; return this; }
            public Builder SetCancelable(bool cancelable) { this.cancelable = cancelable; return this; }
                public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { buttons[(int)DialogButtonType.Positive] = (text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { buttons[(int)DialogButtonType.Negative] = (text, handler); return this; }

            public Builder SetMultiChoiceItems(string[] items, bool[] checkedItems, EventHandler<DialogMultiChoiceClickEventArgs> handler)
            {
                this.items = items; this.checkedItems = checkedItems; multiChoice = handler;
                return this;
            }

            public AlertDialog Create()
            {
                var d = new AlertDialog(Context, theme);
                if (title != null) d.SetTitle(title);
                if (message != null) d.SetMessage(message);
                d.SetCancelable(cancelable);
                if (items != null) d.SetMultiChoiceItems(items, checkedItems, multiChoice);
                foreach (var b in buttons) d.SetButton(b.Key, b.Value.Item1, b.Value.Item2);
                return d;
            }

            public AlertDialog Show()
            {
                var d = Create();
                d.Show();
                return d;
            }
        }
    }

    public partial class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        /// <summary>
        /// Indeterminate is only stored in this stub; the ProgressBar added in Show is not set from
        /// it, whereas Android's ProgressDialog uses it to choose between an indeterminate and a
        /// determinate bar.
        /// </summary>
        public bool Indeterminate { get; set; } = true;

        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable)
        {
            var d = new ProgressDialog(context) { Indeterminate = indeterminate };
            d.SetTitle(title);
            d.SetMessage(message);
            d.SetCancelable(cancelable);
            d.SetView(new ProgressBar(context));
            d.Show();
            return d;
        }
    }
}

namespace Android.Support.V4.App
{
    using Android.App;
    using View = Android.Views.View;

    public partial class FragmentActivity : Activity
    {
        FragmentManager fragments;
        public FragmentActivity() { }
        protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public FragmentManager SupportFragmentManager => fragments ??= new FragmentManager(this, null);

        internal override void FragmentsTo(int state) => SupportFragmentManager.DispatchState(state);
        internal override void SaveFragments() => SupportFragmentManager.SaveState();

        public override void OnBackPressed()
        {
            if (SupportFragmentManager.PopBackStackImmediate()) return;
            base.OnBackPressed();
        }
    }

    public partial class Fragment : Java.Lang.Object
    {
        FragmentManager child;
        internal int State;
        internal FragmentManager Manager;
        internal int ContainerId;
        internal string TagName;
        internal bool Added;

        public Fragment() { }
        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public FragmentActivity Activity => Manager?.Activity;
        public Context Context => Activity;
        public View View { get; internal set; }
        public bool IsAdded => Added && Manager != null;
        public bool IsVisible => IsAdded && View != null && View.IsAttachedToWindow && View.Visibility == ViewStates.Visible;
        public FragmentManager ChildFragmentManager => child ??= new FragmentManager(null, this) { HostState = State };
        internal FragmentManager ChildIfAny => child;
        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

        public void StartActivity(Intent intent)
        {
            if (Activity == null) throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to Activity");
            Activity.StartActivity(intent);
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }

        public override string ToString() => GetType().Name + (TagName != null ? " tag=" + TagName : "");
    }

    public abstract partial class FragmentTransaction : Java.Lang.Object
    {
        public abstract FragmentTransaction Add(int containerViewId, Fragment fragment, string tag);
        public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag);
        public abstract FragmentTransaction AddToBackStack(string name);
        public abstract int Commit();
    }

    /// <summary>One transaction: run when the UI queue gets to it (or at ExecutePendingTransactions); reversible when on the back stack.</summary>
    internal sealed class BackStackRecord : FragmentTransaction
    {
        enum OpKind { Add, Replace }
        readonly FragmentManager manager;
        readonly List<(OpKind kind, int container, Fragment fragment, string tag)> ops = new List<(OpKind, int, Fragment, string)>();
        readonly List<(Fragment fragment, int container, string tag)> replaced = new List<(Fragment, int, string)>();
        bool toBackStack, committed;

        public BackStackRecord(FragmentManager manager) { this.manager = manager; }

        public override FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { ops.Add((OpKind.Add, containerViewId, fragment, tag)); return this; }
        public override FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) { ops.Add((OpKind.Replace, containerViewId, fragment, tag)); return this; }
        /// <summary>
        /// The name is ignored in this stub, whereas Android keeps it so a back-stack entry can be
        /// found or popped by name.
        /// </summary>
        public override FragmentTransaction AddToBackStack(string name) { toBackStack = true; return this; }

        /// <summary>
        /// This stub has no state-loss check, while Android throws an IllegalStateException when
        /// Commit is called after the activity has saved its instance state.
        /// </summary>
        public override int Commit()
        {
            if (committed) throw new Java.Lang.IllegalStateException("commit already called");
            committed = true;
            manager.Enqueue(Run);
            return toBackStack ? manager.BackStackEntryCount : -1;
        }

        void Run()
        {
            foreach (var op in ops)
            {
                switch (op.kind)
                {
                    case OpKind.Add:
                        manager.AddFragment(op.fragment, op.container, op.tag);
                        break;
                    case OpKind.Replace:
                        foreach (var old in manager.Fragments.Where(f => f.ContainerId == op.container && f != op.fragment).ToList())
                        {
                            replaced.Add((old, old.ContainerId, old.TagName));
                            manager.RemoveFragment(old, toBackStack);
                        }
                        manager.AddFragment(op.fragment, op.container, op.tag);
                        break;
                }
            }
            if (toBackStack) manager.PushBackStack(this);
        }

        /// <summary>Undo: remove what was added, put back what was removed.</summary>
        internal void Reverse()
        {
            foreach (var op in Enumerable.Reverse(ops))
                manager.RemoveFragment(op.fragment, false);
            foreach (var r in replaced) manager.AddFragment(r.fragment, r.container, r.tag);
        }

        internal IEnumerable<Fragment> Kept => replaced.Select(r => r.fragment);
    }

    public partial class FragmentManager : Java.Lang.Object
    {
        readonly FragmentActivity activity;
        readonly Fragment parent;
        readonly List<Fragment> added = new List<Fragment>();
        readonly List<BackStackRecord> backStack = new List<BackStackRecord>();
        readonly List<Action> pending = new List<Action>();
        bool scheduled, executing;
        internal int HostState;

        internal FragmentManager(FragmentActivity activity, Fragment parent) { this.activity = activity; this.parent = parent; }

        internal FragmentActivity Activity => activity ?? parent?.Activity;
        internal Fragment Parent => parent;

        public IList<Fragment> Fragments => added.ToList();
        public int BackStackEntryCount => backStack.Count;
        public FragmentTransaction BeginTransaction() => new BackStackRecord(this);

        public Fragment FindFragmentByTag(string tag)
        {
            for (int i = added.Count - 1; i >= 0; i--) if (added[i].TagName == tag) return added[i];
            return backStack.SelectMany(r => r.Kept).FirstOrDefault(f => f.TagName == tag && f.Manager == this);
        }

        internal void Enqueue(Action action)
        {
            pending.Add(action);
            if (scheduled) return;
            scheduled = true;
            (Activity?.Host ?? AndroidHost.Require()).Post(() => ExecutePendingTransactions(), 0);
        }

        public bool ExecutePendingTransactions()
        {
            scheduled = false;
            if (executing) throw new Java.Lang.IllegalStateException("FragmentManager is already executing transactions");
            bool any = false;
            executing = true;
            try
            {
                while (pending.Count > 0)
                {
                    var batch = pending.ToList();
                    pending.Clear();
                    foreach (var a in batch) { a(); any = true; }
                }
            }
            finally { executing = false; }
            return any;
        }

        public void PopBackStack() => Enqueue(() => PopOne());

        public bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            return PopOne();
        }

        bool PopOne()
        {
            if (backStack.Count == 0) return false;
            var r = backStack[backStack.Count - 1];
            backStack.RemoveAt(backStack.Count - 1);
            r.Reverse();
            return true;
        }

        internal void PushBackStack(BackStackRecord r) => backStack.Add(r);

        internal void AddFragment(Fragment f, int container, string tag)
        {
            if (f.Added) throw new Java.Lang.IllegalStateException("Fragment already added: " + f);
            f.Manager = this;
            f.ContainerId = container;
            if (tag != null) f.TagName = tag;
            f.Added = true;
            added.Add(f);
            MoveToState(f, HostState);
        }

        internal void RemoveFragment(Fragment f, bool keep)
        {
            if (!added.Remove(f)) return;
            f.Added = false;
            MoveToState(f, keep ? FragmentStates.Created : FragmentStates.Initializing);
        }

        internal void DispatchState(int state)
        {
            HostState = state;
            if (!executing) ExecutePendingTransactions();
            foreach (var f in added.ToList()) MoveToState(f, state);
        }

        internal void SaveState()
        {
            foreach (var f in added.ToList())
            {
                // The Bundle is discarded in this stub, while Android keeps the saved state and
                // hands it back when the fragment is re-created.
                if (f.View != null) f.OnSaveInstanceState(new Bundle());
                f.ChildIfAny?.SaveState();
            }
        }

        ViewGroup FindContainer(int id) =>
            (parent != null ? parent.View?.FindViewById(id) : Activity?.FindViewById(id)) as ViewGroup;

        void MoveToState(Fragment f, int target)
        {
            if (f.Added) target = Math.Min(target, HostState);
            const int C = FragmentStates.Created, AC = FragmentStates.ActivityCreated, S = FragmentStates.Started, R = FragmentStates.Resumed;

            // Reaching Created calls no fragment method in this stub; Android calls OnAttach and
            // OnCreate at this step.
            if (f.State < C && target >= C) f.State = C;
            if (f.State < AC && target >= AC)
            {
                if (!CreateView(f)) return;
                f.State = AC;
                f.ChildIfAny?.DispatchState(AC);
            }
            if (f.State < S && target >= S) { f.OnStart(); f.State = S; f.ChildIfAny?.DispatchState(S); }
            if (f.State < R && target >= R) { f.OnResume(); f.State = R; f.ChildIfAny?.DispatchState(R); }

            if (f.State > S && target < R) { f.ChildIfAny?.DispatchState(S); f.OnPause(); f.State = S; }
            if (f.State > AC && target < S) { f.ChildIfAny?.DispatchState(AC); f.OnStop(); f.State = AC; }
            if (f.State > C && target < AC)
            {
                f.ChildIfAny?.DispatchState(C);
                f.OnDestroyView();
                if (f.View?.Parent is ViewGroup container) container.RemoveView(f.View);
                f.View = null;
                f.State = C;
            }
            if (f.State > FragmentStates.Initializing && target < C)
            {
                f.ChildIfAny?.DispatchState(FragmentStates.Initializing);
                f.State = FragmentStates.Initializing;
                f.Manager = null;
            }
        }

        bool CreateView(Fragment f)
        {
            ViewGroup container = null;
            if (f.ContainerId != 0)
            {
                container = FindContainer(f.ContainerId);
                if (container == null)
                {
                    if (parent != null && parent.View == null) return false;
                    var name = AndroidHost.Require().Table.Name("id", f.ContainerId) ?? "unknown";
                    throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + f.ContainerId.ToString("x") + " (" + name + ") for fragment " + f);
                }
            }
            // savedInstanceState is always null in this stub, and neither OnViewCreated nor
            // OnActivityCreated follows. Android passes a restored fragment's saved state and
            // calls both.
            var view = f.OnCreateView(LayoutInflater.From(Activity), container, null);
            f.View = view;
            if (view != null)
            {
                container?.AddView(view);
            }
            return true;
        }
    }
}

namespace Android.Support.V7.App
{
    public partial class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        public AppCompatActivity() { }
        protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
