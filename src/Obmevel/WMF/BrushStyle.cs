/*
 * Names the numeric brush style codes; no member has the value 4.
 */
namespace Obmevel.WMF
{
	/// <summary>LOGBRUSH styles (BS_*).</summary>
	internal enum BrushStyle
	{
		Solid = 0,
		Null = 1,
		Hatched = 2,
		Pattern = 3,
		DIBPattern = 5
	}
}
