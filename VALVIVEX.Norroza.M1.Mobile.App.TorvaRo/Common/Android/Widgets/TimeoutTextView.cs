/*
 * Restarts an inactivity timer whenever the user works with this EditText. Text changes, key
 * events and key releases all call OnInteraction, which calls RestartTimeoutTimer on the listener
 * set through SetTimeoutListener and does nothing while none is set.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace VALVIVEX.Norroza.M1.Mobile.Common.Android.Widgets
{
	// Superclass for all key-enterable views.
	public class TimeoutTextView : EditText, View.IOnKeyListener
	{
		private ITimeoutListener listener = null;

		public TimeoutTextView(Context context) : base(context)
		{
			// Every constructor registers the view as its own key listener so that OnKey sees key
			// presses.
			this.SetOnKeyListener(this);
		}

		public TimeoutTextView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			this.SetOnKeyListener(this);
		}

		public TimeoutTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			this.SetOnKeyListener(this);
		}

		public TimeoutTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
			this.SetOnKeyListener(this);
		}

		protected TimeoutTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			this.SetOnKeyListener(this);
		}

		protected override void OnTextChanged(Java.Lang.ICharSequence text, int start, int lengthBefore, int lengthAfter)
		{
			// This runs for any text change, including text set in code, so such changes also
			// restart the timer.
			this.OnInteraction();

			base.OnTextChanged(text, start, lengthBefore, lengthAfter);
		}

		public bool OnKey(View v, [GeneratedEnum] Keycode keyCode, KeyEvent e)
		{
			this.OnInteraction();

			// Returning false leaves the key unhandled, so normal EditText input still takes
			// place.
			return false;
		}

		public override bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e)
		{
			this.OnInteraction();

			return base.OnKeyUp(keyCode, e);
		}

		private void OnInteraction()
		{
			if (this.listener != null)
			{
				Console.WriteLine("User interaction on EditText detected.");
				this.listener.RestartTimeoutTimer();
			}
		}

		public void SetTimeoutListener(ITimeoutListener listener)
		{
			this.listener = listener;
		}
	}
}
