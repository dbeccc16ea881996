/*
 * The four fling directions a swipe can be classified as.
 */
namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
	public enum SimpleGesture
	{
		LeftToRightFling,
		RightToLeftFling,
		TopToBottomFling,
		BottomToTopFling
	}
}
