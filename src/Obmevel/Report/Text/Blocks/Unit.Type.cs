/*
 * Declares the internal kinds of text unit, including words, mixed words, separators, images,
 * leaders, targets and frames.
 */
using Obmevel.Graphics;
using Obmevel.Report.Text.Atoms;

namespace Obmevel.Report.Text.Blocks
{
	internal enum UnitType
	{
		Word,
		MixedWord,
		Separator,
		Image,
		Leader,

		Target,

		Frame
	}
}
