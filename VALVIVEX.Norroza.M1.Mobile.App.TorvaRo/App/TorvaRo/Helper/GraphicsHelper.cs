using System;
using System.IO;
using Android.Content.Res;
using Android.Graphics;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Helper
{
	/// <summary>
	/// Decoding, scaling and shaping of images.
	/// </summary>
	public static class GraphicsHelper
	{
		/// <summary>
		/// Border width in pixels, not density-independent units.
		/// </summary>
		private const float BorderWidth = 2f;

		/// <summary>
		/// Creates a round image out of the center of the bitmap (a circle with the given radius, at most as large as
		/// the bitmap) and draws a border around it. The result keeps the size of the bitmap's shorter edge.
		/// </summary>
		public static Bitmap CreateCircleShape(Bitmap bmp, float radius, Color borderColor)
		{
			if (bmp == null)
			{
				return null;
			}

			// quadratic part out of the center
			int size = Math.Min(bmp.Width, bmp.Height);
			// Takes the centered square. A 300x200 bitmap gives size 200, cut from x 50, y 0.
			var square = Bitmap.CreateBitmap(bmp, (bmp.Width - size) / 2, (bmp.Height - size) / 2, size, size);

			var output = Bitmap.CreateBitmap(size, size, Bitmap.Config.Argb8888);
			var canvas = new Canvas(output);
			float center = size / 2f;
			// The radius is clamped to half the edge. With size 200, a radius of 150 draws a
			// circle of 100.
			float circleRadius = Math.Min(radius, center);

			var imagePaint = new Paint();
			imagePaint.AntiAlias = true;
			imagePaint.SetShader(new BitmapShader(square, Shader.TileMode.Clamp, Shader.TileMode.Clamp));
			canvas.DrawCircle(center, center, circleRadius, imagePaint);

			var borderPaint = new Paint();
			borderPaint.AntiAlias = true;
			borderPaint.Color = borderColor;
			borderPaint.StrokeWidth = BorderWidth;
			borderPaint.SetStyle(Paint.Style.Stroke);
			// The stroke is centered on the path, so insetting by half its width keeps the border
			// inside the circle. Radius 100 gives a stroke from 98 to 100.
			canvas.DrawCircle(center, center, circleRadius - BorderWidth / 2f, borderPaint);

			return output;
		}

		/// <summary>
		/// Reads an image file and returns it as JPEG with the given quality (0-100).
		/// </summary>
		public static byte[] DecodeImageFromFileAsJpgWithQuality(string path, int quality)
		{
			var bmp = BitmapFactory.DecodeFile(path);
			if (bmp == null)
			{
				return null;
			}

			using (var stream = new MemoryStream())
			{
				bmp.Compress(Bitmap.CompressFormat.Jpeg, quality, stream);
				// The decoded bitmap is recycled here; the caller receives only the JPEG bytes.
				bmp.Recycle();

				return stream.ToArray();
			}
		}

		/// <summary>
		/// Decodes image data (JPEG, PNG, ...) and scales it to fit into the given size.
		/// </summary>
		public static Bitmap DecodeRawImage(byte[] data, int width, int height)
		{
			if (data == null || data.Length == 0)
			{
				return null;
			}

			return ScaleToFit(BitmapFactory.DecodeByteArray(data, 0, data.Length), width, height);
		}

		/// <summary>
		/// Decodes an image resource and scales it to fit into the given size.
		/// </summary>
		public static Bitmap DecodeResource(Resources resources, int resId, int width, int height)
		{
			return ScaleToFit(BitmapFactory.DecodeResource(resources, resId), width, height);
		}

		/// <summary>
		/// Scales the bitmap keeping its aspect ratio so that it fits into the given size;
		/// a width or height of 0 or less keeps the bitmap as it is.
		/// </summary>
		private static Bitmap ScaleToFit(Bitmap bmp, int width, int height)
		{
			// A non-positive target or an empty bitmap returns the input unscaled.
			if (bmp == null || width <= 0 || height <= 0 || bmp.Width <= 0 || bmp.Height <= 0)
			{
				return bmp;
			}

			// The smaller factor keeps both edges inside the target. A 400x200 bitmap into 100x100
			// gives scale 0.25 and a 100x50 result.
			float scale = Math.Min((float)width / bmp.Width, (float)height / bmp.Height);
			// Max(1, ...) keeps a very small scale from producing a zero-size bitmap.
			int targetWidth = Math.Max(1, (int)Math.Round(bmp.Width * scale));
			int targetHeight = Math.Max(1, (int)Math.Round(bmp.Height * scale));

			if (targetWidth == bmp.Width && targetHeight == bmp.Height)
			{
				return bmp;
			}

			var scaled = Bitmap.CreateScaledBitmap(bmp, targetWidth, targetHeight, true);
			// CreateScaledBitmap may return the same instance. The source is recycled only when a
			// new bitmap came back, so callers must not use the passed bitmap afterwards.
			if (scaled != bmp)
			{
				bmp.Recycle();
			}

			return scaled;
		}
	}
}
