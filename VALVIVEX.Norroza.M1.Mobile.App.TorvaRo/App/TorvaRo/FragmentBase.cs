/*
 * Base fragment that gives subclasses shared plumbing: setting the title on either kind of action
 * bar, turning failed tasks and failed service responses into the host activity's error handling,
 * starting activities, and tracking lifecycle flags. Error handling prefers ActivityBase's
 * handlers and falls back to a generic error dialog when the host is another activity type. Each
 * new instance makes sure the shared symbol typeface exists in the global context.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Support.V7.App;
using VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
	public class FragmentBase : Android.Support.V4.App.Fragment
	{
		private bool _firstStart = true;
		private bool _fragmentPaused;

		public bool FirstStart
		{
			get { return _firstStart; }
			private set { _firstStart = value; }
		}

		protected bool FragmentPaused
		{
			get { return _fragmentPaused; }
			private set { _fragmentPaused = value; }
		}

		public FragmentBase()
		{
			// The typeface is loaded from assets once and then reused through GlobalContext by
			// every later fragment.
			if (GlobalContext.CurrentContext.Symbols == null)
			{
				GlobalContext.CurrentContext.Symbols = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "fonts/valvivex_symbols_outline_v2.otf");
			}
		}

		/// <summary>
		/// Passes the result to every child fragment before the base handling runs, so nested
		/// fragments also see it.
		/// </summary>
		public override void OnActivityResult(int requestCode, int resultCode, Intent data)
		{
			if (ChildFragmentManager != null && ChildFragmentManager.Fragments != null)
			{
				foreach (var fragment in ChildFragmentManager.Fragments)
				{
					fragment.OnActivityResult(requestCode, resultCode, data);
				}
			}

			base.OnActivityResult(requestCode, resultCode, data);
		}

		/// <summary>
		/// Returns the Java class name registered for the .NET fragment type.
		/// </summary>
		public static string GetFragmentFullName<T>() where T : Android.Support.V4.App.Fragment
		{
			return Java.Lang.Class.FromType(typeof(T)).Name;
		}

		/// <summary>
		/// Nothing happens when the fragment is detached or the host activity has no action bar.
		/// </summary>
		public void SetActionBarTitle(string title)
		{
			if (Activity != null)
			{
				if (Activity is AppCompatActivity)
				{
					var actionBar = ((AppCompatActivity)Activity).SupportActionBar;
					if (actionBar != null)
					{
						actionBar.Title = title;
					}
				}
				else
				{
					var actionBar = Activity.ActionBar;
					if (actionBar != null)
					{
						actionBar.Title = title;
					}
				}
			}
		}

		public void SetActionBarTitle(int resId)
		{
			SetActionBarTitle(Resources.GetString(resId));
		}

		public void SetSymbolTypeface(Android.Views.ViewGroup container)
		{
		}

		public bool HandleResponseErrors<TResponse>(Task<TResponse> task) where TResponse : IResponse
		{
			// The || short-circuits, so task.Result is read only when the task did not fault;
			// reading Result of a faulted task would throw.
			return HandleTaskError(task) || HandleResponseError(task.Result);
		}

		public bool HandleResponseErrors<TResponse>(Task task, TResponse response) where TResponse : IResponse
		{
			return HandleTaskError(task) || HandleResponseError(response);
		}

		/// <summary>
		/// Returns true for any failed response, even when no activity is attached and nothing can
		/// be shown.
		/// </summary>
		public bool HandleResponseError(IResponse response)
		{
			if (response.ResponseInfo.Failed)
			{
				if (Activity != null && Activity is ActivityBase)
				{
					(Activity as ActivityBase).HandleResponseError(response);
				}
				else if (Activity != null)
				{
					Activity.RunOnUiThread(() =>
					{
						Control.ShowMessage(
							Activity.FragmentManager,
							Resource.Style.DialogTheme,
							Resources.GetString(Resource.String.dialog_error_title),
							Resources.GetString(Resource.String.dialog_error_text),
							MessageDialog.Buttons.OK,
							true);
					});
				}

				return true;
			}

			return false;
		}

		public bool HandleTaskError(Task task)
		{
			if (task.IsFaulted)
			{
				ActivityBase.HandleException(Activity, task.Exception);
				return true;
			}

			return false;
		}

		public void HandleException(Exception exception)
		{
			ActivityBase.HandleException(Activity, exception);
		}

		public void NavigateTo<T>() where T : Android.App.Activity
		{
			var intent = new Intent(Activity, typeof(T));
			NavigateTo(intent);
		}

		public void NavigateTo(Type t)
		{
			var intent = new Intent(Activity, t);
			NavigateTo(intent);
		}

		public void NavigateTo(Intent intent)
		{
			// ReorderToFront brings an already running instance of the target activity to the
			// front instead of stacking a new one.
			intent.SetFlags(ActivityFlags.ReorderToFront);
			StartActivity(intent);
		}

		protected void ReplaceFragment(int containerView, Android.Support.V4.App.Fragment newFragment)
		{
			// The transaction is built and committed inside a started task, so this method can
			// return before the fragment is replaced.
			Task.Factory.StartNew(() =>
			{
				var transaction = Activity.SupportFragmentManager.BeginTransaction();
				transaction.Replace(containerView, newFragment);
				transaction.Commit();
			});
		}

		public override void OnStop()
		{
			base.OnStop();
			// FirstStart stays true only until the first OnStop, so subclasses can tell an initial
			// start from a later one.
			FirstStart = false;
		}

		public override void OnPause()
		{
			base.OnPause();
			FragmentPaused = true;
		}

		public override void OnResume()
		{
			base.OnResume();
			FragmentPaused = false;
		}

		/// <summary>
		/// Empty hook for subclasses to override.
		/// </summary>
		public virtual void Reset()
		{
		}
	}
}
