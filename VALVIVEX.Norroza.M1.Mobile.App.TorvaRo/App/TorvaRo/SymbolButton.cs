/*
 * Button whose text is drawn with the symbol font from the app's assets. Every constructor applies
 * that font, which the Typeface property loads on first use.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo
{
	public class SymbolButton : Button
	{
		private Typeface _typeface = null;
		private object padlock = new object();

		public Typeface Typeface
		{
			get
			{
				// The lock ensures that concurrent first reads on one button create its typeface
				// only once.
				lock (padlock)
				{
					if (_typeface == null)
					{
						_typeface = Typeface.CreateFromAsset(Context.Assets, "fonts/valvivex_symbols_outline_v2.otf");
					}
				}

				return _typeface;
			}
		}

		public SymbolButton(Context context)
			: base(context)
		{
			SetTypeface(Typeface, TypefaceStyle.Normal);

			// Only buttons created from code get wrap-content layout parameters; inflated ones
			// keep the parameters from their layout.
			LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
		}
		public SymbolButton(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			SetTypeface(Typeface, TypefaceStyle.Normal);
		}

		protected SymbolButton(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
			SetTypeface(Typeface, TypefaceStyle.Normal);
		}

		public SymbolButton(Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
			SetTypeface(Typeface, TypefaceStyle.Normal);
		}
	}
}
