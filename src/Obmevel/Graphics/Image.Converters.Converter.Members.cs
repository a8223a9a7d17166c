using System.Drawing;
using System.IO;

namespace Obmevel.Graphics
{
	public partial class Image
	{
		public static partial class Converters
		{
			/// <summary>Colour model an image is converted to.</summary>
			public enum ConverterType
			{
				RGB,
				Grey,
				BW
			}

			/// <summary>
			/// Shared instances returned by Converters.RGB and the other accessors.
			/// </summary>
			private static RGBConverter _rgb;
			private static GreyConverter _grey;
			private static BWConverter _bw;

			public abstract partial class Converter
			{
				public abstract ConverterType Type { get; }

				public abstract bool Equals(Converter converter);

				/// <summary>The converted image.</summary>
				public abstract Image ToImage(Image image);

				/// <summary>The converted pixels: 3 bytes (RGB), 1 byte (Grey) or 1 bit (BW, rows padded to bytes) a pixel.</summary>
				public abstract MemoryStream ToStream(Image image);

				public abstract Bitmap ToNative(Image image);
			}

			public partial class BWConverter
			{
				/// <summary>
				/// _level is compared with the 0 to 255 grey value; _invert swaps which side
				/// becomes white.
				/// </summary>
				private int _level;
				private bool _invert;
			}
		}
	}
}
