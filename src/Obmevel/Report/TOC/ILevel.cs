/*
 * Declares the settings for one table of contents level: a Style, Indents with a string setter,
 * and a leader format.
 */
using Obmevel.Report.Text;

namespace Obmevel.Report.TOC
{
	public interface ILevel
	{
		Style Style { get; set; }
		Indents Indents { get; set; }
		LeaderFormat Leader { get; set; }
		void SetIndents(string value);
	}
}
