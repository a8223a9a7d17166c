/*
 * Kinds of objects that metafile playback creates; a Pen reports Pen.
 */
namespace Obmevel.WMF
{
	internal enum ObjectType
	{
		Default,
		Brush,
		Font,
		Image,
		Pen
	}
}
