/*
 * Turns horizontal swipes on a list into an OnFling event that carries the direction. OnTouchEvent
 * records the position at touch down and compares it with the position at release. A mostly
 * horizontal move longer than the system touch slop raises OnFling and returns false without
 * normal list handling. Every other touch, including each down event, goes to the base list view.
 */
using System;

using Android.Widget;
using Android.Util;
using Android.Content;
using Android.Views;

using VALVIVEX.Norroza.M1.Mobile.ClientModel;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
    /// <summary>
    /// Diese Listview verfügt über einen Fling Ereignishandler. Der Listview-Inhalt wird dabei nicht 'gescrollt', sondern die Daten
    /// hängen vom zugrunde liegenden Datum ab.
    /// </summary>
    public class MyListView : ListView
    {
        /// <summary>
        /// The start is set on Down and the end on Up; they are compared only when an Up event
        /// arrives.
        /// </summary>
        private float touchStartX, touchStartY, touchEndX, touchEndY;

        #region ctor

        public MyListView(Context ctx) : base(ctx) { }
        public MyListView(Context ctx, IAttributeSet attrs) : base(ctx, attrs) { }
        public MyListView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public MyListView(Context ctx, IAttributeSet attrs, int defStyle) : base(ctx, attrs, defStyle) { }

        #endregion

        #region "new" Events
    
        public event EventHandler<SimpleGestureEventArgs> OnFling;
        #endregion
    
        #region Event Handlers

        public override bool OnTouchEvent(MotionEvent e)
        {
            // Gesten erkennen 
            bool handleEvent = false;

            // Masking strips the pointer index bits, so multi-touch actions still match Down and
            // Up.
            switch (e.Action & MotionEventActions.Mask)
            {
                case MotionEventActions.Down:
                    touchStartX = e.GetX();
                    touchStartY = e.GetY();
                    break;
                case MotionEventActions.Up:
                    touchEndX = e.GetX();
                    touchEndY = e.GetY();
                    handleEvent = true;
                    break;
            }

            // Ende der Touchgeste
            if (handleEvent)
            {
                // The differences are start minus end, so a finger moving right gives a negative
                // htrans. For example, down at x 100 and up at x 300 gives -200, a left-to-right
                // fling if the vertical difference is smaller and 200 exceeds the touch slop.
                var htrans = touchStartX - touchEndX;
                var vtrans = touchStartY - touchEndY;
                // analyze only the first gesture; a tap may drift up to the touch slop
                if (Math.Abs(htrans) > Math.Abs(vtrans) && Math.Abs(htrans) > ViewConfiguration.Get(Context).ScaledTouchSlop)
                {
                    if (htrans < 0)
                    {
                        if (OnFling != null)
                            OnFling(this, new SimpleGestureEventArgs(SimpleGesture.LeftToRightFling));
                        // Returning false here skips base.OnTouchEvent for this Up event.
                        return false;
                    }
                    else
                    {
                        if (OnFling != null)
                            OnFling(this, new SimpleGestureEventArgs(SimpleGesture.RightToLeftFling));
                        return false;
                    }
                }
            }

            return base.OnTouchEvent(e);
        }

        #endregion
    }
}
