namespace Obmevel.XPS
{
	// The fields of XPS.Target.HashKey that are not in the other parts.
	internal partial class Target
	{
		public partial class HashKey
		{
			private Page _page;
			private float _x;
			private float _y;
		}
	}
}
