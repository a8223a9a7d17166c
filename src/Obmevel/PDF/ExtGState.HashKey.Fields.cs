/*
 * Fields of a graphics-state key: stroke and fill opacity.
 */
namespace Obmevel.PDF
{
	internal partial class ExtGState
	{
		public partial class HashKey
		{
			private float _strokeOpacity;
			private float _fillOpacity;
		}
	}
}
