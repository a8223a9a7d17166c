/*
 * Holds a named database constraint and its condition text as two plain settable strings.
 */
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.Database
{
	public class DatabaseConstraint
	{
		private string mName;
		private string mCondition;

		public string Name { get { return mName; } set { mName = value; } }
		public string Condition { get { return mCondition; } set { mCondition = value; } }

		public DatabaseConstraint() { }
		public DatabaseConstraint(string name) { mName = name; }
	}
}
