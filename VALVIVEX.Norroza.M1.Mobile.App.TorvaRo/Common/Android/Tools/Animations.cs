using Android.Content;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Android.Support.V4.View;
using Android.Animation;
using Android.OS;
using Android.App;

namespace VALVIVEX.Norroza.M1.Mobile.Common.Android.Tools
{
	/// <summary>
	/// Provides different animation to views.
	/// </summary>
	public abstract class Animations
	{
		/// <summary>
		/// Loaded once and shared by every caller, so all views get the same Animation instance and
		/// the context passed on later calls is ignored.
		/// </summary>
		private static Animation _infiniteRotateAnimation;

		/// <summary>
		/// Returns a infinite rotate animation (clockwise).
		/// </summary>
		/// <param name="context">The context.</param>
		/// <returns>The animation.</returns>
		public static Animation GetInfiniteRotateAnimation(Context context)
		{
			// The null check and the load run under one lock so concurrent first calls load the
			// animation only once.
			lock (padLock)
			{
				if (_infiniteRotateAnimation == null)
				{
					_infiniteRotateAnimation = AnimationUtils.LoadAnimation(context, Resource.Animation.infinite_rotate);
				}
			}

			return _infiniteRotateAnimation;
		}

		private static object padLock = new object();
	}
}
