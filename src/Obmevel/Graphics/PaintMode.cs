/*
 * Named ways of painting a shape: stroke, fill, both, or clip.
 */
namespace Obmevel.Graphics
{
	public enum PaintMode
	{
		Stroke,
		Fill,
		FillStroke,
		Clip
	}
}
