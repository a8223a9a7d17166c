/*
 * Adds no members to Keyword; only the subclass type sets it apart.
 */
namespace Obmevel.RTF {
	public class DestinationKeyword : Keyword {
		public DestinationKeyword(byte symbol, Target target) : base(symbol, target) {}
	}
}
