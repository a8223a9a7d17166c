using Obmevel.Report.Projection;

namespace Obmevel.Report
{
	/// <summary>
	/// An element that takes a width of its own in the composition (Block, Site).
	/// </summary>
	internal interface IBlock
	{
		Spacings Spacings { get; set; }

		/// <summary>
		/// Takes the composition and the graphics as arguments instead of holding them, so the same
		/// block can be measured against either.
		/// </summary>
		Bounds GetBounds(Composition composition, Obmevel.Graphics.IGraphics graphics);

	} // Interface IBlock

} // Namespace Obmevel.Report
