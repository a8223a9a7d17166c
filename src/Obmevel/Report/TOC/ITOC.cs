/*
 * Declares a table of contents whose levels are added one at a time, each returning an ILevel to
 * configure.
 */
namespace Obmevel.Report.TOC
{
	public interface ITOC
	{
		ILevel AddLevel();
	}
}
