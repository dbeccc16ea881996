// Stand-in for the Android Support libraries (Xamarin.Android.Support.v4 / v7 AppCompat / v7 Preference / v7 CardView /
// Design): support fragments with their manager, transactions and lifecycle, FragmentActivity, AppCompatActivity with
// its action bar, the preference fragment, and the support widgets the app names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Host;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
	using View = Android.Views.View;

	public class Fragment : Java.Lang.Object
	{
		private bool called;
		private bool hasOptionsMenu;
		private FragmentManagerImpl childManager;

		public Fragment()
		{
		}

		public static Fragment Instantiate(Context context, string fname)
		{
			var type = Java.Lang.Class.ForName(fname);
			if (type == null || !typeof(Fragment).IsAssignableFrom(type))
			{
				// Throws InvalidOperationException, where the support library throws
				// Fragment.InstantiationException with this message.
				throw new InvalidOperationException("Unable to instantiate fragment " + fname + ": make sure class name exists, is public, and has an empty constructor that is public");
			}

			return (Fragment)Activator.CreateInstance(type);
		}

		public FragmentActivity Activity { get; internal set; }

		public FragmentManager FragmentManager
		{
			get { return Manager; }
		}

		internal FragmentManagerImpl Manager { get; set; }

		public FragmentManager ChildFragmentManager
		{
			get
			{
				if (childManager == null)
				{
					childManager = new FragmentManagerImpl(Activity, this);
					childManager.DispatchState(ChildStateFor(State));
				}

				return childManager;
			}
		}

		internal FragmentManagerImpl ChildManager
		{
			get { return childManager; }
		}

		internal Fragment ParentFragment { get; set; }

		public bool HasOptionsMenu
		{
			get
			{
				return hasOptionsMenu;
			}

			set
			{
				if (hasOptionsMenu != value)
				{
					hasOptionsMenu = value;
					if (IsAdded && !Hidden && Activity != null)
					{
						Activity.InvalidateOptionsMenu();
					}
				}
			}
		}

		public Resources Resources
		{
			get
			{
				if (Activity == null)
				{
					throw new InvalidOperationException("Fragment " + this + " not attached to Activity");
				}

				return Activity.Resources;
			}
		}

		public View View { get; internal set; }

		internal string Tag { get; set; }

		internal bool IsAdded
		{
			get { return Activity != null && Added; }
		}

		internal int State { get; set; }

		internal int FragmentId { get; set; }

		internal int ContainerId { get; set; }

		internal bool Added { get; set; }

		internal bool Removing { get; set; }

		internal bool Detached { get; set; }

		internal bool Hidden { get; set; }

		internal bool FromLayout { get; set; }

		internal ViewGroup Container { get; set; }


		[Obsolete]
		public virtual void OnAttach(Android.App.Activity activity)
		{
			called = true;
		}

		public virtual void OnCreate(Bundle savedInstanceState)
		{
			called = true;
		}

		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return null;
		}

		public virtual void OnActivityCreated(Bundle savedInstanceState)
		{
			called = true;
		}

		public virtual void OnStart()
		{
			called = true;
		}

		public virtual void OnResume()
		{
			called = true;
		}

		public virtual void OnPause()
		{
			called = true;
		}

		public virtual void OnStop()
		{
			called = true;
		}

		public virtual void OnDestroyView()
		{
			called = true;
		}

		public virtual void OnDestroy()
		{
			called = true;
		}

		public virtual void OnDetach()
		{
			called = true;
		}

		public virtual void OnActivityResult(int requestCode, int resultCode, Intent data)
		{
		}

		public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
		}

		public virtual bool OnOptionsItemSelected(IMenuItem item)
		{
			return false;
		}

		public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
		{
		}

		public virtual bool OnContextItemSelected(IMenuItem item)
		{
			return false;
		}

		public virtual void RegisterForContextMenu(View view)
		{
			Device.RegisterContextMenu(view, this);
		}

		public virtual void StartActivity(Intent intent)
		{
			if (Activity == null)
			{
				throw new InvalidOperationException("Fragment " + this + " not attached to Activity");
			}

			Activity.StartActivity(intent);
		}

		internal void Call(Action action, string name)
		{
			called = false;
			action();
			if (!called)
			{
				throw new Android.App.SuperNotCalledException("Fragment " + GetType().FullName + " did not call through to super." + name + "()");
			}
		}

		internal static int ChildStateFor(int state)
		{
			return state;
		}

		internal void PerformCreate()
		{
			Call(() => OnCreate(null), "onCreate");
			if (childManager != null)
			{
				childManager.DispatchState(FragmentManagerImpl.Created);
			}
		}

		internal View PerformCreateView(ViewGroup container)
		{
			var inflater = new LayoutInflater(Activity) { FragmentHost = (FragmentManagerImpl)ChildFragmentManager };
			// savedInstanceState is always null in this stub's lifecycle calls; Android passes the
			// saved state when a fragment is recreated.
			return OnCreateView(inflater, container, null);
		}

		internal void PerformActivityCreated()
		{
			Call(() => OnActivityCreated(null), "onActivityCreated");
			if (childManager != null)
			{
				childManager.DispatchState(FragmentManagerImpl.ActivityCreated);
			}
		}

		internal void PerformStart()
		{
			if (childManager != null)
			{
				childManager.ExecutePendingTransactions();
			}

			Call(OnStart, "onStart");
			if (childManager != null)
			{
				childManager.DispatchState(FragmentManagerImpl.Started);
			}
		}

		internal void PerformResume()
		{
			Call(OnResume, "onResume");
			if (childManager != null)
			{
				childManager.DispatchState(FragmentManagerImpl.Resumed);
				childManager.ExecutePendingTransactions();
			}
		}

		internal void PerformPause()
		{
			if (childManager != null)
			{
				childManager.DispatchState(FragmentManagerImpl.Started);
			}

			Call(OnPause, "onPause");
		}

		internal void PerformStop()
		{
			if (childManager != null)
			{
				childManager.DispatchState(FragmentManagerImpl.ActivityCreated);
			}

			Call(OnStop, "onStop");
		}

		internal void PerformDestroyView()
		{
			if (childManager != null)
			{
				childManager.DispatchState(FragmentManagerImpl.Created);
			}

			Call(OnDestroyView, "onDestroyView");
		}

		internal void PerformDestroy()
		{
			if (childManager != null)
			{
				childManager.DispatchState(FragmentManagerImpl.Initializing);
			}

			Call(OnDestroy, "onDestroy");
			childManager = null;
		}

		internal void PerformDetach()
		{
			Call(OnDetach, "onDetach");
		}

		public override string ToString()
		{
			return GetType().Name + (FragmentId != 0 ? " id=" + Device.ResourceTable.Describe(FragmentId) : string.Empty) + (Tag != null ? " " + Tag : string.Empty);
		}
	}

	public abstract class FragmentManager : Java.Lang.Object
	{
		public abstract FragmentTransaction BeginTransaction();

		public abstract Fragment FindFragmentById(int id);

		public abstract Fragment FindFragmentByTag(string tag);

		public abstract IList<Fragment> Fragments { get; }

	}

	/// <summary>The fragment manager of an activity (parent null) or of a fragment's children.</summary>
	internal sealed class FragmentManagerImpl : FragmentManager
	{
		internal const int Initializing = 0;
		internal const int Created = 1;
		internal const int ActivityCreated = 2;
		internal const int Started = 3;
		internal const int Resumed = 4;

		private readonly FragmentActivity activity;
		private readonly Fragment parent;
		private readonly List<Fragment> active = new List<Fragment>();
		private readonly List<Fragment> added = new List<Fragment>();
		private readonly List<BackStackRecord> pending = new List<BackStackRecord>();
		private bool executing;

		internal FragmentManagerImpl(FragmentActivity activity, Fragment parent)
		{
			this.activity = activity;
			this.parent = parent;
		}

		internal int CurrentState { get; private set; }

		internal IEnumerable<Fragment> AddedFragments
		{
			get { return added.ToList(); }
		}

		public override IList<Fragment> Fragments
		{
			get { return active.ToList(); }
		}

		public override FragmentTransaction BeginTransaction()
		{
			return new BackStackRecord(this);
		}

		public override Fragment FindFragmentById(int id)
		{
			for (var i = added.Count - 1; i >= 0; i--)
			{
				if (added[i].FragmentId == id)
				{
					return added[i];
				}
			}

			return active.LastOrDefault(f => f.FragmentId == id);
		}

		public override Fragment FindFragmentByTag(string tag)
		{
			if (tag == null)
			{
				return null;
			}

			for (var i = added.Count - 1; i >= 0; i--)
			{
				if (added[i].Tag == tag)
				{
					return added[i];
				}
			}

			return active.LastOrDefault(f => f.Tag == tag);
		}

		internal void Enqueue(BackStackRecord record)
		{
			lock (pending)
			{
				pending.Add(record);
			}

			Device.Post(() => ExecutePendingTransactions(), 0);
		}

		internal bool ExecutePendingTransactions()
		{
			if (executing)
			{
				// Re-entry just returns false here; the support library throws an
				// IllegalStateException when transactions are executed while it is already
				// executing them.
				return false;
			}

			var any = false;
			executing = true;
			try
			{
				while (true)
				{
					BackStackRecord record;
					lock (pending)
					{
						if (pending.Count == 0)
						{
							break;
						}

						record = pending[0];
						pending.RemoveAt(0);
					}

					any = true;
					record.Run();
				}
			}
			finally
			{
				executing = false;
			}

			return any;
		}

		/// <summary>The view group that holds the views of fragments added to a container id.</summary>
		private ViewGroup FindContainer(Fragment f)
		{
			if (f.ContainerId == 0)
			{
				return null;
			}

			View found = parent != null
				? (parent.View != null ? parent.View.FindViewById(f.ContainerId) : null)
				: activity.FindViewById(f.ContainerId);
			var group = found as ViewGroup;
			if (group == null)
			{
				throw new ArgumentException("No view found for id " + Device.ResourceTable.Describe(f.ContainerId) + " for fragment " + f);
			}

			return group;
		}

		internal void AddFragment(Fragment f, bool moveNow)
		{
			if (added.Contains(f))
			{
				throw new InvalidOperationException("Fragment already added: " + f);
			}

			if (!active.Contains(f))
			{
				active.Add(f);
			}

			f.Manager = this;
			f.ParentFragment = parent;
			f.Added = true;
			f.Removing = false;
			f.Detached = false;
			added.Add(f);
			if (f.HasOptionsMenu && activity != null)
			{
				activity.InvalidateOptionsMenu();
			}

			if (moveNow)
			{
				MoveToState(f, CurrentState);
			}
		}

		internal void RemoveFragment(Fragment f, bool keepInstance)
		{
			added.Remove(f);
			f.Added = false;
			f.Removing = true;
			if (f.HasOptionsMenu && activity != null)
			{
				activity.InvalidateOptionsMenu();
			}

			MoveToState(f, keepInstance ? Created : Initializing);
			if (!keepInstance)
			{
				active.Remove(f);
			}
		}

		internal void HideFragment(Fragment f, bool hidden)
		{
			if (f.Hidden == hidden)
			{
				return;
			}

			// No OnHiddenChanged callback follows in this stub; the support library calls it on
			// the fragment when it is shown or hidden.
			f.Hidden = hidden;
			if (f.View != null)
			{
				f.View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
			}

			if (f.HasOptionsMenu && activity != null)
			{
				activity.InvalidateOptionsMenu();
			}

		}

		internal void DetachFragment(Fragment f)
		{
			if (f.Detached)
			{
				return;
			}

			f.Detached = true;
			if (added.Remove(f))
			{
				f.Added = false;
				MoveToState(f, Created);
			}
		}

		internal void AttachFragment(Fragment f)
		{
			if (!f.Detached)
			{
				return;
			}

			f.Detached = false;
			if (!added.Contains(f))
			{
				added.Add(f);
				f.Added = true;
				MoveToState(f, CurrentState);
			}
		}

		internal void DispatchState(int state)
		{
			CurrentState = state;
			foreach (var f in active.ToList())
			{
				MoveToState(f, state);
			}
		}

		/// <summary>A &lt;fragment&gt; element of a layout: the fragment, created now, gives its view to the layout.</summary>
		internal View CreateFromLayout(Context context, string className, int id, string tag, ViewGroup container)
		{
			var existing = id != 0 ? FindFragmentById(id) : null;
			if (existing == null && tag != null)
			{
				existing = FindFragmentByTag(tag);
			}

			var fragment = existing;
			if (fragment == null)
			{
				fragment = Fragment.Instantiate(context, className);
				fragment.FromLayout = true;
				fragment.FragmentId = id;
				fragment.ContainerId = container != null ? container.Id : 0;
				fragment.Tag = tag;
				AddFragment(fragment, false);
				MoveToState(fragment, Math.Max(CurrentState, Created));
			}
			else if (fragment.View == null)
			{
				MoveToState(fragment, Math.Max(CurrentState, Created));
			}

			if (fragment.View == null)
			{
				throw new InvalidOperationException("Fragment " + className + " did not create a view.");
			}

			if (id != 0)
			{
				fragment.View.Id = id;
			}

			return fragment.View;
		}

		internal void MoveToState(Fragment f, int target)
		{
			if (!f.Added || f.Detached)
			{
				target = Math.Min(target, f.Removing && !f.Detached ? Initializing : Created);
			}

			if (f.Removing && target > f.State)
			{
				target = f.State;
			}

			while (f.State < target)
			{
				switch (f.State)
				{
					case Initializing:
						f.Activity = activity;
						f.Manager = this;
						f.ParentFragment = parent;
						// Only the Activity overload of OnAttach exists and is called here; the
						// support library calls OnAttach(Context), which in turn calls this
						// overload.
						f.Call(() => f.OnAttach(activity), "onAttach");
						f.PerformCreate();
						f.State = Created;
						if (f.FromLayout)
						{
							f.View = f.PerformCreateView(null);
							if (f.View != null)
							{
								if (f.Hidden)
								{
									f.View.Visibility = ViewStates.Gone;
								}

							}
						}

						break;
					case Created:
						if (!f.FromLayout)
						{
							var container = FindContainer(f);
							f.Container = container;
							// No OnViewCreated call follows the view's creation in this stub,
							// unlike the support library.
							f.View = f.PerformCreateView(container);
							if (f.View != null)
							{
								if (container != null)
								{
									if (f.View.ParentGroup != null)
									{
										f.View.ParentGroup.RemoveView(f.View);
									}

									container.AddView(f.View);
								}

								if (f.Hidden)
								{
									f.View.Visibility = ViewStates.Gone;
								}

							}
						}

						f.PerformActivityCreated();
						f.State = ActivityCreated;
						break;
					case ActivityCreated:
						f.PerformStart();
						f.State = Started;
						break;
					case Started:
						f.PerformResume();
						f.State = Resumed;
						break;
				}
			}

			while (f.State > target)
			{
				switch (f.State)
				{
					case Resumed:
						f.PerformPause();
						f.State = Started;
						break;
					case Started:
						f.PerformStop();
						f.State = ActivityCreated;
						break;
					case ActivityCreated:
						f.PerformDestroyView();
						if (f.View != null && f.Container != null)
						{
							f.Container.RemoveView(f.View);
						}

						f.View = null;
						f.Container = null;
						f.State = Created;
						break;
					case Created:
						f.PerformDestroy();

						f.PerformDetach();
						f.Activity = null;
						f.State = Initializing;
						break;
				}
			}
		}

		internal bool DispatchCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			var show = false;
			foreach (var f in added.ToList())
			{
				if (!f.Hidden)
				{
					if (f.HasOptionsMenu)
					{
						show = true;
						f.OnCreateOptionsMenu(menu, inflater);
					}

					if (f.ChildManager != null)
					{
						show |= f.ChildManager.DispatchCreateOptionsMenu(menu, inflater);
					}
				}
			}

			return show;
		}

		/// <summary>
		/// Only walks the child managers; the stub Fragment has no OnPrepareOptionsMenu, which the
		/// support library calls on each shown fragment that has an options menu.
		/// </summary>
		internal void DispatchPrepareOptionsMenu(IMenu menu)
		{
			foreach (var f in added.ToList())
			{
				if (!f.Hidden)
				{
					if (f.ChildManager != null)
					{
						f.ChildManager.DispatchPrepareOptionsMenu(menu);
					}
				}
			}
		}

		internal bool DispatchOptionsItemSelected(IMenuItem item)
		{
			foreach (var f in added.ToList())
			{
				if (!f.Hidden)
				{
					if (f.HasOptionsMenu && f.OnOptionsItemSelected(item))
					{
						return true;
					}

					if (f.ChildManager != null && f.ChildManager.DispatchOptionsItemSelected(item))
					{
						return true;
					}
				}
			}

			return false;
		}

		internal bool DispatchContextItemSelected(IMenuItem item)
		{
			foreach (var f in added.ToList())
			{
				if (!f.Hidden)
				{
					if (f.OnContextItemSelected(item))
					{
						return true;
					}

					if (f.ChildManager != null && f.ChildManager.DispatchContextItemSelected(item))
					{
						return true;
					}
				}
			}

			return false;
		}
	}

	public abstract class FragmentTransaction : Java.Lang.Object
	{
		public abstract FragmentTransaction Add(int containerViewId, Fragment fragment);

		public abstract FragmentTransaction Add(int containerViewId, Fragment fragment, string tag);

		public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment);

		public abstract FragmentTransaction Hide(Fragment fragment);

		public abstract FragmentTransaction Show(Fragment fragment);

		public abstract FragmentTransaction Detach(Fragment fragment);

		internal abstract FragmentTransaction Attach(Fragment fragment);

		public abstract int Commit();

		internal abstract bool IsEmpty { get; }
	}

	internal sealed class BackStackRecord : FragmentTransaction
	{
		private readonly FragmentManagerImpl manager;
		private readonly List<Op> ops = new List<Op>();
		private bool committed;

		private enum Command
		{
			Add,
			Replace,
			Hide,
			Show,
			Detach,
			Attach
		}

		private sealed class Op
		{
			internal Command Command;
			internal Fragment Fragment;
			internal int ContainerId;
			internal string Tag;
		}

		internal BackStackRecord(FragmentManagerImpl manager)
		{
			this.manager = manager;
		}

		internal override bool IsEmpty
		{
			get { return ops.Count == 0; }
		}

		private FragmentTransaction AddOp(Command command, Fragment fragment, int containerId = 0, string tag = null)
		{
			if (fragment == null)
			{
				throw new ArgumentNullException("fragment");
			}

			ops.Add(new Op { Command = command, Fragment = fragment, ContainerId = containerId, Tag = tag });
			return this;
		}

		public override FragmentTransaction Add(int containerViewId, Fragment fragment)
		{
			return AddOp(Command.Add, fragment, containerViewId);
		}

		public override FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
		{
			return AddOp(Command.Add, fragment, containerViewId, tag);
		}

		public override FragmentTransaction Replace(int containerViewId, Fragment fragment)
		{
			return AddOp(Command.Replace, fragment, containerViewId);
		}

		public override FragmentTransaction Hide(Fragment fragment)
		{
			return AddOp(Command.Hide, fragment);
		}

		public override FragmentTransaction Show(Fragment fragment)
		{
			return AddOp(Command.Show, fragment);
		}

		public override FragmentTransaction Detach(Fragment fragment)
		{
			return AddOp(Command.Detach, fragment);
		}

		internal override FragmentTransaction Attach(Fragment fragment)
		{
			return AddOp(Command.Attach, fragment);
		}

		public override int Commit()
		{
			if (committed)
			{
				throw new InvalidOperationException("commit already called");
			}

			committed = true;
			manager.Enqueue(this);
			return -1;
		}

		private void Prepare(Op op)
		{
			var f = op.Fragment;
			if (op.Tag != null)
			{
				f.Tag = op.Tag;
			}

			if (op.ContainerId != 0)
			{
				f.ContainerId = op.ContainerId;
				if (f.FragmentId == 0)
				{
					f.FragmentId = op.ContainerId;
				}
			}
		}

		internal void Run()
		{
			foreach (var op in ops)
			{
				var f = op.Fragment;
				switch (op.Command)
				{
					case Command.Add:
						Prepare(op);
						manager.AddFragment(f, true);
						break;
					case Command.Replace:
						foreach (var old in manager.AddedFragments.Where(a => a.ContainerId == op.ContainerId && a != f))
						{
							manager.RemoveFragment(old, false);
						}

						Prepare(op);
						manager.AddFragment(f, true);
						break;
					case Command.Hide:
						manager.HideFragment(f, true);
						break;
					case Command.Show:
						manager.HideFragment(f, false);
						break;
					case Command.Detach:
						manager.DetachFragment(f);
						break;
					case Command.Attach:
						manager.AttachFragment(f);
						break;
				}
			}
		}
	}

	public class FragmentActivity : Android.App.Activity
	{
		private FragmentManagerImpl fragments;
		private bool fragmentsCreated;

		public FragmentActivity()
		{
		}

		public virtual FragmentManager SupportFragmentManager
		{
			get { return Fragments; }
		}

		internal FragmentManagerImpl Fragments
		{
			get
			{
				if (fragments == null)
				{
					fragments = new FragmentManagerImpl(this, null);
				}

				return fragments;
			}
		}

		internal override FragmentManager LayoutFragmentHost
		{
			get { return Fragments; }
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			Fragments.DispatchState(FragmentManagerImpl.Created);
		}

		protected override void OnStart()
		{
			base.OnStart();
			if (!fragmentsCreated)
			{
				fragmentsCreated = true;
				Fragments.DispatchState(FragmentManagerImpl.ActivityCreated);
			}

			Fragments.ExecutePendingTransactions();
			Fragments.DispatchState(FragmentManagerImpl.Started);
		}

		protected override void OnResume()
		{
			base.OnResume();
			Fragments.ExecutePendingTransactions();
		}

		protected override void OnPostResume()
		{
			base.OnPostResume();
			Fragments.DispatchState(FragmentManagerImpl.Resumed);
			Fragments.ExecutePendingTransactions();
		}

		protected override void OnPause()
		{
			base.OnPause();
			Fragments.DispatchState(FragmentManagerImpl.Started);
		}

		protected override void OnStop()
		{
			base.OnStop();
			Fragments.DispatchState(FragmentManagerImpl.ActivityCreated);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			Fragments.DispatchState(FragmentManagerImpl.Initializing);
		}

		internal override bool CreateOptionsMenu(Menu menu)
		{
			var show = base.CreateOptionsMenu(menu);
			show |= Fragments.DispatchCreateOptionsMenu(menu, MenuInflater);
			return show;
		}

		internal override bool PrepareOptionsMenu(Menu menu)
		{
			var show = base.PrepareOptionsMenu(menu);
			Fragments.DispatchPrepareOptionsMenu(menu);
			return show;
		}

		internal override bool MenuItemSelected(IMenuItem item)
		{
			if (base.MenuItemSelected(item))
			{
				return true;
			}

			return Fragments.DispatchOptionsItemSelected(item);
		}

		internal override bool ContextItemSelected(IMenuItem item)
		{
			if (base.ContextItemSelected(item))
			{
				return true;
			}

			return Fragments.DispatchContextItemSelected(item);
		}
	}

	public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
	{
		private readonly FragmentManager manager;

		protected FragmentPagerAdapter(FragmentManager fm)
		{
			manager = fm;
		}

		public abstract Fragment GetItem(int position);

		internal long GetItemId(int position)
		{
			// Always the position here and cannot be overridden, whereas the support adapter's
			// GetItemId is virtual.
			return position;
		}

		/// <summary>The page's fragment: found again by its tag, or made with GetItem and added to the pager.</summary>
		internal override Fragment InstantiatePage(ViewGroup container, int position)
		{
			var name = "android:switcher:" + container.Id + ":" + GetItemId(position);
			var fragment = manager.FindFragmentByTag(name);
			var transaction = manager.BeginTransaction();
			if (fragment != null)
			{
				transaction.Attach(fragment);
			}
			else
			{
				fragment = GetItem(position);
				transaction.Add(container.Id, fragment, name);
			}

			transaction.Commit();
			((FragmentManagerImpl)manager).ExecutePendingTransactions();
			return fragment;
		}

		internal override void DestroyPage(ViewGroup container, int position, Fragment fragment)
		{
			var transaction = manager.BeginTransaction();
			transaction.Detach(fragment);
			transaction.Commit();
			((FragmentManagerImpl)manager).ExecutePendingTransactions();
		}
	}

	public sealed class NavUtils : Java.Lang.Object
	{
		public static void NavigateUpFromSameTask(Android.App.Activity sourceActivity)
		{
			var upIntent = sourceActivity is Android.Support.V7.App.AppCompatActivity
				? ((Android.Support.V7.App.AppCompatActivity)sourceActivity).SupportParentActivityIntent
				: sourceActivity.ParentActivityIntent;
			if (upIntent == null)
			{
				throw new ArgumentException("Activity " + sourceActivity.GetType().Name + " does not have a parent activity name specified.");
			}

			NavigateUpTo(sourceActivity, upIntent);
		}

		internal static void NavigateUpTo(Android.App.Activity sourceActivity, Intent upIntent)
		{
			upIntent.AddFlags(ActivityFlags.ClearTop);
			sourceActivity.StartActivity(upIntent);
			sourceActivity.Finish();
		}
	}
}

namespace Android.Support.V4.Content
{
	public class FileProvider : Java.Lang.Object
	{
		/// <summary>A content: URI for a file, under an authority the manifest declares; the device maps it back to the file.</summary>
		public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
		{
			if (!Device.HasProvider(authority))
			{
				throw new ArgumentException("Couldn't find meta-data for provider with authority " + authority);
			}

			var path = file.AbsolutePath;
			// The path part is always "files/" plus the file's name, whatever folder the file is
			// in, so two files with the same name get the same URI. The support FileProvider
			// instead builds the path from the matching root in the provider's paths XML and
			// throws for a file outside those roots.
			return new Android.Net.StringUri("content://" + authority + "/files/" + Uri.EscapeDataString(System.IO.Path.GetFileName(path)), path);
		}
	}
}

namespace Android.Support.V4.Content.Res
{
	public sealed class ResourcesCompat : Java.Lang.Object
	{
		public static Drawable GetDrawable(Resources res, int id, Resources.Theme theme)
		{
			// Ignores the theme; the support library applies it to themed drawables.
			return res.GetDrawable(id);
		}
	}
}

namespace Android.Support.V4.View
{
	using Android.Support.V4.App;
	using Android.Views.Animations;

	public sealed class MenuItemCompat : Java.Lang.Object
	{
		public static Android.Views.View GetActionView(IMenuItem item)
		{
			return item.ActionView;
		}

		public static IMenuItem SetOnActionExpandListener(IMenuItem item, IOnActionExpandListener listener)
		{
			var menuItem = item as Android.Views.MenuItem;
			if (menuItem != null)
			{
				menuItem.ExpandListener = listener;
			}

			return item;
		}

		public interface IOnActionExpandListener : IJavaObject
		{
			bool OnMenuItemActionCollapse(IMenuItem item);

			bool OnMenuItemActionExpand(IMenuItem item);
		}
	}

	public abstract class PagerAdapter : Java.Lang.Object
	{
		public abstract int Count { get; }

		public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position)
		{
			return null;
		}

		internal event EventHandler Changed;

		internal void NotifyDataSetChanged()
		{
			var handler = Changed;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		internal virtual Fragment InstantiatePage(ViewGroup container, int position)
		{
			return null;
		}

		internal virtual void DestroyPage(ViewGroup container, int position, Fragment fragment)
		{
		}
	}

	/// <summary>Pages through the adapter's pages; the current page and its neighbours are made, as on Android.</summary>
	public class ViewPager : ViewGroup
	{
		private readonly Dictionary<int, Fragment> pages = new Dictionary<int, Fragment>();
		private PagerAdapter adapter;
		private bool dirty;
		private int currentItem;

		public ViewPager(Context context)
			: base(context)
		{
		}

		public ViewPager(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public virtual PagerAdapter Adapter
		{
			get
			{
				return adapter;
			}

			set
			{
				foreach (var page in pages.ToList())
				{
					adapter.DestroyPage(this, page.Key, page.Value);
				}

				pages.Clear();
				if (adapter != null)
				{
					adapter.Changed -= OnAdapterChanged;
				}

				adapter = value;
				currentItem = 0;
				if (adapter != null)
				{
					adapter.Changed += OnAdapterChanged;
				}

				dirty = true;
			}
		}

		internal int CurrentItem
		{
			get
			{
				return currentItem;
			}

			set
			{
				currentItem = value;
				dirty = true;
			}
		}

		internal Fragment CurrentPage
		{
			get
			{
				Fragment page;
				return pages.TryGetValue(currentItem, out page) ? page : null;
			}
		}

		private void OnAdapterChanged(object sender, EventArgs e)
		{
			dirty = true;
		}

		internal override void Layout()
		{
			if (dirty && adapter != null && IsAttachedToWindow)
			{
				dirty = false;
				var count = adapter.Count;
				currentItem = Math.Max(0, Math.Min(currentItem, count - 1));
				foreach (var page in pages.ToList())
				{
					if (page.Key < currentItem - 1 || page.Key > currentItem + 1 || page.Key >= count)
					{
						adapter.DestroyPage(this, page.Key, page.Value);
						pages.Remove(page.Key);
					}
				}

				for (var position = Math.Max(0, currentItem - 1); position <= Math.Min(count - 1, currentItem + 1); position++)
				{
					if (!pages.ContainsKey(position))
					{
						pages[position] = adapter.InstantiatePage(this, position);
					}
				}
			}

			base.Layout();
		}
	}

	public class PagerTitleStrip : ViewGroup
	{
		public PagerTitleStrip(Context context)
			: base(context)
		{
		}

		public PagerTitleStrip(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}
	}

	public class PagerTabStrip : PagerTitleStrip
	{
		public PagerTabStrip(Context context)
			: base(context)
		{
		}

		public PagerTabStrip(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public virtual void SetTabIndicatorColorResource(int resId)
		{
			TabIndicatorColor = Resources.GetColor(resId);
		}

		internal Android.Graphics.Color TabIndicatorColor { get; private set; }
	}

	public class ViewCompat : Java.Lang.Object
	{
		public static ViewPropertyAnimatorCompat Animate(Android.Views.View view)
		{
			return new ViewPropertyAnimatorCompat(view);
		}
	}

	/// <summary>Animates view properties; the stand-in sets the end values when it starts.</summary>
	public sealed class ViewPropertyAnimatorCompat : Java.Lang.Object
	{
		private readonly Android.Views.View view;
		private float rotationBy;

		internal ViewPropertyAnimatorCompat(Android.Views.View view)
		{
			this.view = view;
		}

		public ViewPropertyAnimatorCompat RotationBy(float value)
		{
			rotationBy += value;
			return this;
		}

		public ViewPropertyAnimatorCompat SetDuration(long value)
		{
			return this;
		}

		public ViewPropertyAnimatorCompat SetInterpolator(IInterpolator value)
		{
			return this;
		}

		public ViewPropertyAnimatorCompat WithLayer()
		{
			return this;
		}

		public void Start()
		{
			view.Rotation += rotationBy;
			rotationBy = 0;
		}
	}
}

namespace Android.Support.V7.App
{
	using Android.Support.V4.App;
	using View = Android.Views.View;

	public abstract class ActionBar : Java.Lang.Object
	{
		public abstract string Title { get; set; }

		public abstract int NavigationMode { get; set; }

		public abstract void SetTitle(int resId);

		public abstract void SetDisplayHomeAsUpEnabled(bool showHomeAsUp);

		public abstract void SetIcon(Drawable icon);

		/// <summary>
		/// Does nothing in this stub; the support action bar draws the given drawable as its
		/// background.
		/// </summary>
		public virtual void SetBackgroundDrawable(Drawable d)
		{
		}

		public abstract Tab NewTab();

		public abstract void AddTab(Tab tab);

		public abstract void RemoveAllTabs();

		public abstract class Tab : Java.Lang.Object
		{
			public abstract Java.Lang.Object Tag { get; }

			public abstract Tab SetText(int resId);

			public abstract Tab SetTabListener(ITabListener callback);

			public abstract Tab SetTag(Java.Lang.Object obj);
		}

		public interface ITabListener : IJavaObject
		{
			void OnTabReselected(Tab tab, Android.Support.V4.App.FragmentTransaction ft);

			void OnTabSelected(Tab tab, Android.Support.V4.App.FragmentTransaction ft);

			void OnTabUnselected(Tab tab, Android.Support.V4.App.FragmentTransaction ft);
		}
	}

	/// <summary>The action bar of an AppCompat activity: title, home-as-up, navigation tabs.</summary>
	internal sealed class DeviceActionBar : ActionBar
	{
		private readonly AppCompatActivity activity;
		private readonly List<DeviceTab> tabs = new List<DeviceTab>();

		internal DeviceActionBar(AppCompatActivity activity)
		{
			this.activity = activity;
		}

		private string title;
		private bool titleSet;

		public override string Title
		{
			get
			{
				return titleSet ? title : activity.Attribute.Label ?? activity.Title;
			}

			set
			{
				title = value;
				titleSet = true;
			}
		}

		public override int NavigationMode { get; set; }

		internal bool HomeAsUp { get; private set; }

		internal Drawable Icon { get; private set; }

		internal IList<DeviceTab> Tabs
		{
			get { return tabs; }
		}

		internal DeviceTab SelectedTab { get; private set; }

		public override void SetTitle(int resId)
		{
			Title = activity.Resources.GetString(resId);
		}

		public override void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
		{
			HomeAsUp = showHomeAsUp;
		}

		public override void SetIcon(Drawable icon)
		{
			Icon = icon;
		}

		public override Tab NewTab()
		{
			return new DeviceTab(this);
		}

		public override void AddTab(Tab tab)
		{
			var deviceTab = (DeviceTab)tab;
			tabs.Add(deviceTab);
			if (SelectedTab == null)
			{
				SelectTab(deviceTab);
			}
		}

		public override void RemoveAllTabs()
		{
			// Clears the selection without calling OnTabUnselected; the support action bar first
			// deselects the current tab through its listener.
			tabs.Clear();
			SelectedTab = null;
		}

		/// <summary>Selects a tab: the listeners get one transaction, committed after them.</summary>
		internal void SelectTab(DeviceTab tab)
		{
			var transaction = activity.SupportFragmentManager.BeginTransaction();
			if (SelectedTab == tab)
			{
				if (tab.Listener != null)
				{
					tab.Listener.OnTabReselected(tab, transaction);
				}
			}
			else
			{
				if (SelectedTab != null && SelectedTab.Listener != null)
				{
					SelectedTab.Listener.OnTabUnselected(SelectedTab, transaction);
				}

				SelectedTab = tab;
				if (tab.Listener != null)
				{
					tab.Listener.OnTabSelected(tab, transaction);
				}
			}

			if (!transaction.IsEmpty)
			{
				transaction.Commit();
			}
		}

		internal sealed class DeviceTab : Tab
		{
			private readonly DeviceActionBar bar;

			internal DeviceTab(DeviceActionBar bar)
			{
				this.bar = bar;
			}

			internal string Text { get; private set; }

			internal ITabListener Listener { get; private set; }

			internal Java.Lang.Object TagValue { get; set; }

			public override Java.Lang.Object Tag
			{
				get { return TagValue; }
			}

			public override Tab SetText(int resId)
			{
				Text = bar.activity.Resources.GetString(resId);
				return this;
			}

			public override Tab SetTabListener(ITabListener callback)
			{
				Listener = callback;
				return this;
			}

			public override Tab SetTag(Java.Lang.Object obj)
			{
				TagValue = obj;
				return this;
			}
		}
	}

	public class AppCompatActivity : FragmentActivity
	{
		private DeviceActionBar actionBar;
		private bool actionBarChecked;

		public AppCompatActivity()
		{
		}

		public virtual ActionBar SupportActionBar
		{
			get
			{
				if (!actionBarChecked)
				{
					actionBarChecked = true;
					if (Device.ThemeHasActionBar(Attribute.Theme))
					{
						actionBar = new DeviceActionBar(this);
					}
				}

				return actionBar;
			}
		}

		internal DeviceActionBar DeviceActionBar
		{
			get { return SupportActionBar as DeviceActionBar; }
		}

		public virtual Intent SupportParentActivityIntent
		{
			get { return ParentActivityIntent; }
		}

		internal bool OnSupportNavigateUp()
		{
			var upIntent = SupportParentActivityIntent;
			if (upIntent == null)
			{
				return false;
			}

			NavUtils.NavigateUpTo(this, upIntent);
			return true;
		}

		internal override bool HomeAsUpEnabled
		{
			get { return DeviceActionBar != null && DeviceActionBar.HomeAsUp; }
		}

		internal override string ActionBarTitle
		{
			get { return DeviceActionBar != null ? DeviceActionBar.Title : null; }
		}

		internal override bool MenuItemSelected(IMenuItem item)
		{
			if (base.MenuItemSelected(item))
			{
				return true;
			}

			if (item.ItemId == Android.Resource.Id.Home && HomeAsUpEnabled)
			{
				return OnSupportNavigateUp();
			}

			return false;
		}
	}
}

namespace Android.Support.V7.Preferences
{
	using Android.Support.V4.App;
	using View = Android.Views.View;

	public class Preference : Java.Lang.Object
	{
		internal Preference()
		{
			Enabled = true;
			Visible = true;
		}

		internal string Key { get; set; }

		internal string Title { get; set; }

		public string Summary { get; set; }

		internal bool Enabled { get; set; }

		internal bool Visible { get; set; }

		internal string Kind { get; set; }

		internal string DefaultValue { get; set; }

		internal Intent Intent { get; set; }

		internal string[] Entries { get; set; }

		internal string[] EntryValues { get; set; }

		internal List<Preference> Children { get; } = new List<Preference>();
	}

	public abstract class PreferenceFragmentCompat : Fragment
	{
		private Preference root;

		protected PreferenceFragmentCompat()
		{
		}

		internal Preference Root
		{
			get { return root; }
		}

		public abstract void OnCreatePreferences(Bundle savedInstanceState, string rootKey);

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			OnCreatePreferences(savedInstanceState, null);
		}

		/// <summary>Reads the preference screen XML ("Resources/xml/name.xml").</summary>
		public virtual void SetPreferencesFromResource(int preferencesResId, string key)
		{
			var doc = Device.ResourceTable.LoadXml(preferencesResId, "xml");
			var screen = Read(doc.Root);
			if (key != null)
			{
				screen = Find(screen, key);
				if (screen == null)
				{
					throw new ArgumentException("Preference object with key " + key + " is not a PreferenceScreen");
				}
			}

			root = screen;
			SetInitialValues(root);
		}

		public virtual Preference FindPreference(string key)
		{
			return root == null ? null : Find(root, key);
		}

		private static Preference Find(Preference preference, string key)
		{
			if (preference.Key == key)
			{
				return preference;
			}

			foreach (var child in preference.Children)
			{
				var found = Find(child, key);
				if (found != null)
				{
					return found;
				}
			}

			return null;
		}

		private Preference Read(XElement element)
		{
			var attrs = new XmlAttributeSet(element);
			var kind = element.Name.LocalName;
			var dot = kind.LastIndexOf('.');
			if (dot >= 0)
			{
				kind = kind.Substring(dot + 1);
			}

			var preference = new Preference
			{
				Kind = kind,
				Key = attrs.Android("key") ?? attrs.Any("key"),
				Title = attrs.Text("title"),
				Summary = attrs.Text("summary"),
				Enabled = attrs.Bool("enabled") ?? true,
				DefaultValue = attrs.Android("defaultValue") != null ? Device.ResourceTable.ResolveValueText("string", attrs.Android("defaultValue")) : null
			};

			var entries = attrs.Android("entries");
			if (entries != null)
			{
				preference.Entries = Activity.Resources.GetStringArray(Device.ResourceTable.ResolveReference(entries));
			}

			var entryValues = attrs.Android("entryValues");
			if (entryValues != null)
			{
				preference.EntryValues = Activity.Resources.GetStringArray(Device.ResourceTable.ResolveReference(entryValues));
			}

			foreach (var child in element.Elements())
			{
				if (child.Name.LocalName == "intent")
				{
					var intentAttrs = new XmlAttributeSet(child);
					var intent = new Intent(intentAttrs.Android("action"));
					var targetClass = intentAttrs.Android("targetClass");
					if (targetClass != null)
					{
						var type = Java.Lang.Class.ForName(targetClass);
						if (type != null)
						{
							intent = new Intent(Activity, type) { Action = intent.Action };
						}
					}

					preference.Intent = intent;
				}
				else
				{
					preference.Children.Add(Read(child));
				}
			}

			return preference;
		}

		/// <summary>Preferences with a default value and nothing stored keep their default, as Android persists it.</summary>
		private void SetInitialValues(Preference preference)
		{
			if (preference.Key != null && preference.DefaultValue != null)
			{
				var prefs = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(Activity);
				if (!prefs.Contains(preference.Key))
				{
					var editor = prefs.Edit();
					// Only two-state and text kinds store their default here; Android persists the
					// default of every persistent preference kind.
					if (PreferenceKinds.IsTwoState(preference.Kind))
					{
						editor.PutBoolean(preference.Key, string.Equals(preference.DefaultValue, "true", StringComparison.OrdinalIgnoreCase));
					}
					else if (PreferenceKinds.HoldsText(preference.Kind))
					{
						editor.PutString(preference.Key, preference.DefaultValue);
					}

					editor.Commit();
				}
			}

			foreach (var child in preference.Children)
			{
				SetInitialValues(child);
			}
		}

		/// <summary>
		/// Returns an empty vertical list that carries the fragment in its Tag, instead of the
		/// RecyclerView of preference rows the support library builds.
		/// </summary>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var list = new LinearLayout(Activity) { Orientation = Android.Widget.Orientation.Vertical };
			list.Tag = new PreferenceListTag(this);
			return list;
		}
	}

	internal sealed class PreferenceListTag : Java.Lang.Object
	{
		internal PreferenceListTag(PreferenceFragmentCompat fragment)
		{
			Fragment = fragment;
		}

		internal PreferenceFragmentCompat Fragment { get; private set; }
	}

	internal static class PreferenceKinds
	{
		internal static bool IsTwoState(string kind)
		{
			return kind == "CheckBoxPreference" || kind == "SwitchPreference" || kind == "SwitchPreferenceCompat";
		}

		internal static bool HoldsText(string kind)
		{
			return kind == "EditTextPreference" || kind == "ListPreference";
		}

		internal static bool IsGroup(string kind)
		{
			return kind == "PreferenceScreen" || kind == "PreferenceCategory";
		}
	}
}

namespace Android.Support.V7.Widget
{
	public class LinearLayoutCompat : ViewGroup
	{
		public LinearLayoutCompat(Context context)
			: base(context)
		{
		}

		public LinearLayoutCompat(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}
	}

	public class CardView : FrameLayout
	{
		public CardView(Context context)
			: base(context)
		{
		}

		public CardView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}
	}

	public class SearchView : LinearLayoutCompat
	{
		private string query = string.Empty;

		public SearchView(Context context)
			: base(context)
		{
		}

		public SearchView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;

		public string QueryHint { get; set; }

		internal string Query
		{
			get { return query; }
		}

		internal void SetQuery(string query)
		{
			this.query = query ?? string.Empty;
			var handler = QueryTextChange;
			if (handler != null)
			{
				handler(this, new QueryTextChangeEventArgs(false, this.query));
			}
		}

		/// <summary>The device's keyboard: each character typed changes the query.</summary>
		internal void Type(string text)
		{
			foreach (var c in text)
			{
				SetQuery(query + c);
			}
		}

		public class QueryTextChangeEventArgs : EventArgs
		{
			public QueryTextChangeEventArgs(bool handled, string newText)
			{
				Handled = handled;
				NewText = newText;
			}

			public bool Handled { get; set; }

			public string NewText { get; private set; }
		}

	}

	public class Toolbar : ViewGroup
	{
		private readonly Menu menu = new Menu();

		public Toolbar(Context context)
			: base(context)
		{
		}

		public Toolbar(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			var xml = attrs as XmlAttributeSet;
			if (xml != null)
			{
				var title = xml.Any("title");
				if (title != null)
				{
					Title = title.StartsWith("@", StringComparison.Ordinal) ? Device.ResourceTable.GetString(Device.ResourceTable.ResolveReference(title)) : title;
				}
			}
		}

		public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

		internal string Title { get; set; }

		internal Menu ToolbarMenu
		{
			get { return menu; }
		}

		public virtual void InflateMenu(int resId)
		{
			new MenuInflater(Context).Inflate(resId, menu);
		}

		internal bool OnItemClick(IMenuItem item)
		{
			var handler = MenuItemClick;
			if (handler != null)
			{
				var args = new MenuItemClickEventArgs(true, item);
				handler(this, args);
				return args.Handled;
			}

			return false;
		}

		public class MenuItemClickEventArgs : EventArgs
		{
			public MenuItemClickEventArgs(bool handled, IMenuItem item)
			{
				Handled = handled;
				Item = item;
			}

			public bool Handled { get; set; }

			public IMenuItem Item { get; private set; }
		}
	}
}

namespace Android.Support.Design.Widget
{
	public class FloatingActionButton : ImageView
	{
		public FloatingActionButton(Context context)
			: base(context)
		{
			Clickable = true;
		}

		public FloatingActionButton(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			Clickable = true;
		}

	}
}
