namespace Obmevel.XPS
{
	/// <summary>
	/// A hyperlink to a link target in the document.
	/// </summary>
	internal class GotoAction : Action
	{
		private Target _target;

		/// <summary>
		/// Stores the target as given; a null target is not rejected here.
		/// </summary>
		public GotoAction(Target target)
		{
			_target = target;
		}

		public Target Target
		{
			get { return _target; }
		}

		public override ActionType Type
		{
			get { return ActionType.Goto; }
		}
	}
}
