using System;
using System.IO;
using Android.Graphics;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Helper
{
	/// <summary>
	/// A cache for images on the storage of the app. Each entry is a file in the cache directory holding
	/// the time it was added, the time it expires and the image data.
	/// </summary>
	public class DiskCache
	{
		/// <summary>
		/// Clear deletes only files with this extension, so other files in the same directory are
		/// left alone.
		/// </summary>
		private const string FileExtension = ".cache";

		private readonly string directory;
		/// <summary>
		/// Serializes file access for this instance only. Another DiskCache on the same directory
		/// has its own lock.
		/// </summary>
		private readonly object padlock = new object();

		public DiskCache(string directory)
		{
			// A blank or whitespace-only directory is rejected as well as null.
			if (string.IsNullOrWhiteSpace(directory)) throw new ArgumentNullException("directory");

			this.directory = directory;
		}

		/// <summary>
		/// Reads an image from the cache and scales it to fit into the given size.
		/// </summary>
		/// <returns><c>true</c> if an entry that has not expired yet was found.</returns>
		public bool TryGet(string name, int width, int height, out Bitmap bmp, out DateTime insertDate)
		{
			bmp = null;
			insertDate = DateTime.MinValue;

			byte[] data;
			if (!TryRead(name, out data, out insertDate))
			{
				return false;
			}

			// A stored entry that has not expired but cannot be decoded also yields false, with
			// bmp null.
			bmp = GraphicsHelper.DecodeRawImage(data, width, height);
			return bmp != null;
		}

		/// <summary>
		/// Stores the image data under the given name for the given time.
		/// </summary>
		public void AddOrUpdate(string name, byte[] data, TimeSpan lifetime)
		{
			if (data == null) throw new ArgumentNullException("data");

			var now = DateTime.UtcNow;

			lock (padlock)
			{
				Directory.CreateDirectory(this.directory);

				// File.Create truncates an existing file, so an update replaces the whole entry.
				// The layout is 8-byte insert ticks, 8-byte expiry ticks, 4-byte length, then
				// data, and TryRead reads it back in this order.
				using (var writer = new BinaryWriter(File.Create(GetPath(name))))
				{
					writer.Write(now.Ticks);
					// A lifetime that carries the date past DateTime.MaxValue throws here.
					writer.Write(now.Add(lifetime).Ticks);
					writer.Write(data.Length);
					writer.Write(data);
				}
			}
		}

		/// <summary>
		/// Stores the bitmap (as PNG) under the given name for the given time.
		/// </summary>
		public void AddOrUpdate(string name, Bitmap bmp, TimeSpan lifetime)
		{
			if (bmp == null) throw new ArgumentNullException("bmp");

			using (var stream = new MemoryStream())
			{
				bmp.Compress(Bitmap.CompressFormat.Png, 100, stream);
				AddOrUpdate(name, stream.ToArray(), lifetime);
			}
		}

		/// <summary>
		/// Removes all entries.
		/// </summary>
		public void Clear()
		{
			lock (padlock)
			{
				if (!Directory.Exists(this.directory))
				{
					return;
				}

				foreach (var file in Directory.GetFiles(this.directory, "*" + FileExtension))
				{
					File.Delete(file);
				}
			}
		}

		private bool TryRead(string name, out byte[] data, out DateTime insertDate)
		{
			data = null;
			insertDate = DateTime.MinValue;

			lock (padlock)
			{
				var path = GetPath(name);
				if (!File.Exists(path))
				{
					return false;
				}

				DateTime expiryDate;
				using (var reader = new BinaryReader(File.OpenRead(path)))
				{
					// The insert date is handed out as local time, while expiry is kept and
					// compared in UTC.
					insertDate = new DateTime(reader.ReadInt64(), DateTimeKind.Utc).ToLocalTime();
					expiryDate = new DateTime(reader.ReadInt64(), DateTimeKind.Utc);
					data = reader.ReadBytes(reader.ReadInt32());
				}

				// expired entries are removed
				if (expiryDate <= DateTime.UtcNow)
				{
					// The expired file is deleted while the lock is still held.
					File.Delete(path);
					data = null;
					return false;
				}

				return true;
			}
		}

		private string GetPath(string name)
		{
			if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");

			foreach (var c in Path.GetInvalidFileNameChars())
			{
				// Different names can map to one file: "a/b" and "a_b" share an entry.
				name = name.Replace(c, '_');
			}

			return Path.Combine(this.directory, name + FileExtension);
		}
	}
}
