/*
 * Inherits everything from Keyword; the subclass type alone distinguishes it from other keywords.
 */
namespace Obmevel.RTF {
	public class FlagKeyword : Keyword {
		public FlagKeyword(byte symbol, Target target) : base(symbol, target) {}
	}
}
