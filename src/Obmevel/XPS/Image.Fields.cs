namespace Obmevel.XPS
{
	// The fields of XPS.Image.HashKey that are not in the other parts.
	internal partial class Image
	{
		public partial class HashKey
		{
			/// <summary>
			/// The two values GetHashKey builds the key from.
			/// </summary>
			private Obmevel.Graphics.Image _image;
			private Obmevel.Graphics.Color _transparentColor;
		}
	}
}
