namespace Obmevel.Report
{
	/// <summary>
	/// The kind of a Height (as WidthType for Width).
	/// </summary>
	internal enum HeightType
	{
		Fixed,
		Relative,
		Max,
		Auto

	} // Enum HeightType

} // Namespace Obmevel.Report
