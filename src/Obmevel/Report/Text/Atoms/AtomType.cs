/*
 * Declares the internal kinds of text atom: plain characters, images, merge codes, date-times,
 * page numbers, leaders and targets.
 */
namespace Obmevel.Report.Text.Atoms
{
	internal enum AtomType
	{
		Char,
		Image,

		MergeCode,
		DateTime,
		PageNumber,
		Leader,

		Target
	}
}
