/*
 * Exposes one shared instance of each converter, built once by the static constructor; the BW
 * instance uses threshold 120 and is not inverted.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Obmevel.Graphics
{
	public partial class Image
	{
		public static partial class Converters
		{
			public static Converters.RGBConverter RGB
			{
				get { return _rgb; }
			}

			public static Converters.GreyConverter Grey
			{
				get { return _grey; }
			}

			public static Converters.BWConverter BW
			{
				get { return _bw; }
			}

			static Converters()
			{
				_rgb = new Converters.RGBConverter();
				_grey = new Converters.GreyConverter();
				_bw = new Converters.BWConverter();
			}
		}
	}
}
