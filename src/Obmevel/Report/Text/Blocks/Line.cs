/*
 * One laid-out line of text: its units and targets, the indent, the width and unit count in use, a
 * wrap flag, and the index of the last tab.
 */
namespace Obmevel.Report.Text.Blocks
{
	//=================================================================================
	internal class Line: Block
	{
		public Line()
		{
			_units= new UnitCollection();
			_targets= new TargetCollection();
			// -1 is a value no list index can take; this line starts with it.
			_lastTabIndex= -1;
		}

		//=========================================================================
		public UnitCollection Units {
			get { return _units; }
		}
		public TargetCollection Targets {
			get { return _targets; }
		}
		public float Indent {
			get { return _indent; }
			set { _indent= value; }
		}
		public float ActiveWidth {
			get { return _activeWidth; }
			set { _activeWidth= value; }
		}
		public int ActiveCount {
			get { return _activeCount; }
			set { _activeCount= value; }
		}
		public bool Wrapped {
			get { return _wrapped; }
			set { _wrapped= value; }
		}
		public int LastTabIndex {
			get { return _lastTabIndex; }
			set { _lastTabIndex= value; }
		}

		//=========================================================================
		private UnitCollection _units;
		private TargetCollection _targets;
		private float _indent;
		private float _activeWidth;
		private int _activeCount;
		private bool _wrapped;
		private int _lastTabIndex;
	}
}
