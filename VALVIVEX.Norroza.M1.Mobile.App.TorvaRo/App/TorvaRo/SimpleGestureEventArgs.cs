/*
 * Event data that carries a single SimpleGesture, fixed when the object is constructed.
 */
namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
	public class SimpleGestureEventArgs
	{
		private SimpleGesture _gesture;

		public SimpleGesture Gesture
		{
			get { return _gesture; }
			private set { _gesture = value; }
		}

		public SimpleGestureEventArgs(SimpleGesture gesture)
		{
			_gesture = gesture;
		}
	}
}
