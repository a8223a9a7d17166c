/*
 * Base record type, with a default type tag and a Load that reads nothing.
 */
namespace Obmevel.WMF
{
	internal class Object
	{
		public virtual ObjectType Type
		{
			get { return ObjectType.Default; }
		}

		public virtual void Load(Reader reader)
		{
		}
	}
}
