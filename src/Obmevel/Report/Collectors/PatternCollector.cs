// Collects patterns from report and assigns ids

using System;
using System.Collections.Generic;
using text = Obmevel.Report.Text;
using table = Obmevel.Report.Table;
using grid = Obmevel.Report.Grid;
using flow = Obmevel.Report.Flow;
using list = Obmevel.Report.List;
using tree = Obmevel.Report.Tree;

namespace Obmevel.Report.Collectors
{
	/// <summary>
	/// Visitor that gathers the distinct patterns used by text, table, grid, flow, list and tree
	/// elements. It keeps one collection and one id map per kind, so ids are numbered separately
	/// for each kind: a text pattern and a table pattern can both get id 1.
	/// </summary>
	internal class PatternCollector : Visitor
	{
		#region Fields (12) 

		/// <summary>
		/// Each collection holds every distinct pattern of its kind once, in the order they are
		/// first met during the visit.
		/// </summary>
		private text.PatternCollection _textPatterns;
		private table.PatternCollection _tablePatterns;
		private grid.PatternCollection _gridPatterns;
		private flow.PatternCollection _flowPatterns;
		private list.PatternCollection _listPatterns;
		private tree.PatternCollection _treePatterns;

		/// <summary>
		/// Maps a pattern to its 1-based id. Lookups use the pattern's own Equals and GetHashCode,
		/// so two patterns that compare equal share one entry and one id.
		/// </summary>
		private Dictionary<text.Pattern, int> _textPatternIds;
		private Dictionary<table.Pattern, int> _tablePatternIds;
		private Dictionary<grid.Pattern, int> _gridPatternIds;
		private Dictionary<flow.Pattern, int> _flowPatternIds;
		private Dictionary<list.Pattern, int> _listPatternIds;
		private Dictionary<tree.Pattern, int> _treePatternIds;

		#endregion Fields 

		#region Constructors (1) 

		public PatternCollector()
		{
			_textPatterns = new text.PatternCollection();
			_tablePatterns = new table.PatternCollection();
			_gridPatterns = new grid.PatternCollection();
			_flowPatterns = new flow.PatternCollection();
			_listPatterns = new list.PatternCollection();
			_treePatterns = new tree.PatternCollection();

			// 25 is only the initial capacity; the maps grow as needed.
			_textPatternIds = new Dictionary<text.Pattern, int>(25);
			_tablePatternIds = new Dictionary<table.Pattern, int>(25);
			_gridPatternIds = new Dictionary<grid.Pattern, int>(25);
			_flowPatternIds = new Dictionary<flow.Pattern, int>(25);
			_listPatternIds = new Dictionary<list.Pattern, int>(25);
			_treePatternIds = new Dictionary<tree.Pattern, int>(25);
		}

		#endregion Constructors 

		#region Properties (6) 

		public text.PatternCollection TextPatterns
		{
			get { return _textPatterns; }
		} 

		public table.PatternCollection TablePatterns
		{
			get { return _tablePatterns; }
		} 

		public grid.PatternCollection GridPatterns
		{
			get { return _gridPatterns; }
		} 

		public flow.PatternCollection FlowPatterns
		{
			get { return _flowPatterns; }
		} 

		public list.PatternCollection ListPatterns
		{
			get { return _listPatterns; }
		} 

		public tree.PatternCollection TreePatterns
		{
			get { return _treePatterns; }
		} 

		#endregion Properties 

		#region Methods (12) 

		// Public Methods (12) 

		public override void Process(Text.Text text)
		{
			Text.Pattern pattern = text.Pattern;
			// Elements without a pattern are ignored, as in every Process overload here.
			if (pattern != null)
			{
				// The map, not the collection, decides whether a pattern is new. A pattern met
				// again on a later element is skipped and keeps its first id.
				if (!_textPatternIds.ContainsKey(pattern))
				{
					_textPatterns.Add(pattern);
					// The id is the collection's count right after the add, which makes ids
					// 1-based. Patterns A, B, A give A=1 and B=2, and the second A adds nothing.
					_textPatternIds.Add(pattern, _textPatterns.Count);
				}
			}
		} 

		public override void Process(Table.Table table)
		{
			Table.Pattern pattern = table.Pattern;
			if (pattern != null)
			{
				if (!_tablePatternIds.ContainsKey(pattern))
				{
					_tablePatterns.Add(pattern);
					_tablePatternIds.Add(pattern, _tablePatterns.Count);
				}
			}
		} 

		public override void Process(Grid.Grid grid)
		{
			Grid.Pattern pattern = grid.Pattern;
			if (pattern != null)
			{
				if (!_gridPatternIds.ContainsKey(pattern))
				{
					_gridPatterns.Add(pattern);
					_gridPatternIds.Add(pattern, _gridPatterns.Count);
				}
			}
		} 

		public override void Process(Flow.Flow flow)
		{
			Flow.Pattern pattern = flow.Pattern;
			if (pattern != null)
			{
				if (!_flowPatternIds.ContainsKey(pattern))
				{
					_flowPatterns.Add(pattern);
					_flowPatternIds.Add(pattern, _flowPatterns.Count);
				}
			}
		} 

		public override void Process(List.List list)
		{
			List.Pattern pattern = list.Pattern;
			if (pattern != null)
			{
				if (!_listPatternIds.ContainsKey(pattern))
				{
					_listPatterns.Add(pattern);
					_listPatternIds.Add(pattern, _listPatterns.Count);
				}
			}
		} 

		public override void Process(Tree.Tree tree)
		{
			Tree.Pattern pattern = tree.Pattern;
			if (pattern != null)
			{
				if (!_treePatternIds.ContainsKey(pattern))
				{
					_treePatterns.Add(pattern);
					_treePatternIds.Add(pattern, _treePatterns.Count);
				}
			}
		} 


		/// <summary>
		/// Returns the id assigned during the visit, or -1 for null or for a pattern never seen. It
		/// is meaningful only after the report has been visited with this collector.
		/// </summary>
		public int GetId(text.Pattern pattern)
		{
			if (pattern == null)
			{
				return -1;
			}
			else
			{
				if (_textPatternIds.ContainsKey(pattern))
				{
					return _textPatternIds[pattern];
				}
				else
				{
					return -1;
				}
			}
		} 

		/// <summary>
		/// Same lookup as the text overload, against the table map; returns -1 for null or unknown.
		/// </summary>
		public int GetId(table.Pattern pattern)
		{
			if (pattern == null)
			{
				return -1;
			}
			else
			{
				if (_tablePatternIds.ContainsKey(pattern))
				{
					return _tablePatternIds[pattern];
				}
				else
				{
					return -1;
				}
			}
		} 

		public int GetId(grid.Pattern pattern)
		{
			if (pattern == null)
			{
				return -1;
			}
			else
			{
				if (_gridPatternIds.ContainsKey(pattern))
				{
					return _gridPatternIds[pattern];
				}
				else
				{
					return -1;
				}
			}
		} 

		public int GetId(flow.Pattern pattern)
		{
			if (pattern == null)
			{
				return -1;
			}
			else
			{
				if (_flowPatternIds.ContainsKey(pattern))
				{
					return _flowPatternIds[pattern];
				}
				else
				{
					return -1;
				}
			}
		} 

		public int GetId(list.Pattern pattern)
		{
			if (pattern == null)
			{
				return -1;
			}
			else
			{
				if (_listPatternIds.ContainsKey(pattern))
				{
					return _listPatternIds[pattern];
				}
				else
				{
					return -1;
				}
			}
		} 

		/// <summary>
		/// Tree ids come from their own map, so the returned number is unique only among tree
		/// patterns.
		/// </summary>
		public int GetId(tree.Pattern pattern)
		{
			if (pattern == null)
			{
				return -1;
			}
			else
			{
				if (_treePatternIds.ContainsKey(pattern))
				{
					return _treePatternIds[pattern];
				}
				else
				{
					return -1;
				}
			}
		} 

		#endregion Methods 
	}
}
