/*
 * Records one foreign-key link as four names: the referenced primary table and column, and the
 * referencing foreign table and column. The values are plain strings that are not checked against
 * real tables or columns.
 */
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.Database
{
	public class DatabaseRelationship
	{
		private string mPrimaryTable;
		private string mPrimaryColumn;
		private string mForeignTable;
		private string mForeignColumn;

		public string PrimaryTable { get { return mPrimaryTable; } set { mPrimaryTable = value; } }
		public string PrimaryColumn { get { return mPrimaryColumn; } set { mPrimaryColumn = value; } }

		public string ForeignTable { get { return mForeignTable; } set { mForeignTable = value; } }
		public string ForeignColumn { get { return mForeignColumn; } set { mForeignColumn = value; } }

		public DatabaseRelationship() { }
	}
}
