/*
 * Declares the internal separator kinds (space, tab and end of line) and ISeparator, which exposes
 * one of them through its Type property.
 */
namespace Obmevel.Report.Text.Blocks
{
	internal enum SeparatorType
	{
		Space,
		Tab,
		EOL
	}

	internal interface ISeparator
	{
		SeparatorType Type { get; }
	}
}
