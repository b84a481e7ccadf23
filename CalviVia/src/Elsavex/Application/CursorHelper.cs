using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SynthEdit
{
	/// <summary>
	/// Makes the module browser's drag cursor: system cursors as images, and visuals as cursors.
	/// </summary>
	public static class CursorHelper
	{
		[DllImport("user32.dll")]
		static extern IntPtr LoadCursor(IntPtr hInstance, IntPtr lpCursorName);

		/// <summary>
		/// The system cursor with that id (32512 is the arrow) as an image.
		/// </summary>
		public static Image NativeCursorToBitmap(int id)
		{
			var source = Imaging.CreateBitmapSourceFromHIcon(LoadCursor(IntPtr.Zero, new IntPtr(id)), Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
			return new Image { Source = source, Width = source.Width, Height = source.Height };
		}

		/// <summary>
		/// Renders the visual into a cursor whose hot spot is (hotX, hotY).
		/// </summary>
		public static Cursor CreateCursor(UIElement visual, int hotX, int hotY)
		{
			visual.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
			visual.Arrange(new Rect(visual.DesiredSize));
			int width = (int)Math.Ceiling(visual.DesiredSize.Width), height = (int)Math.Ceiling(visual.DesiredSize.Height);
			var rendered = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
			rendered.Render(visual);
			var bitmap = new FormatConvertedBitmap(rendered, PixelFormats.Bgra32, null, 0);
			var pixels = new byte[width * height * 4];
			bitmap.CopyPixels(pixels, width * 4, 0);

			// A .cur file: its header, one entry holding the hot spot, then a 32-bit DIB of twice the
			// height (the image bottom-up, then an empty AND mask: the alpha channel does its work).
			int maskRow = (width + 31) / 32 * 4;
			int imageSize = 40 + pixels.Length + maskRow * height;
			var stream = new MemoryStream();
			var w = new BinaryWriter(stream);
			w.Write((short)0);
			w.Write((short)2);
			w.Write((short)1);
			w.Write((byte)width);
			w.Write((byte)height);
			w.Write((short)0);
			w.Write((short)hotX);
			w.Write((short)hotY);
			w.Write(imageSize);
			w.Write(22);
			w.Write(40);
			w.Write(width);
			w.Write(height * 2);
			w.Write((short)1);
			w.Write((short)32);
			w.Write(0);
			w.Write(pixels.Length + maskRow * height);
			w.Write(new byte[16]);
			for (int row = height - 1; row >= 0; --row)
				w.Write(pixels, row * width * 4, width * 4);
			w.Write(new byte[maskRow * height]);
			w.Flush();
			stream.Position = 0;
			return new Cursor(stream);
		}
	}
}
