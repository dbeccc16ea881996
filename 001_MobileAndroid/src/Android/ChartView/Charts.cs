using Android.Graphics;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
}
