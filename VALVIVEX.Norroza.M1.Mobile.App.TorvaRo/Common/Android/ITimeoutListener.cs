/*
 * Contract for restarting, with a default or given interval and callback, or stopping a timeout
 * timer.
 */
using System.Threading;

namespace VALVIVEX.Norroza.M1.Mobile.Common.Android
{
	public interface ITimeoutListener
	{
		void RestartTimeoutTimer();
		void RestartTimeoutTimer(int interval, TimerCallback timerCallback);
		void StopTimeoutTimer();
	}
}
