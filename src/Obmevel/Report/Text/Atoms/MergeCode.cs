/*
 * Atom naming a merge code; it keeps only the name string, with the style and optional hyperlink,
 * and always reports AtomType.MergeCode.
 */
using System;
using Obmevel.Utils;

namespace Obmevel.Report.Text.Atoms
{
	//=================================================================================
	internal class MergeCode: Atom
	{
		public MergeCode(string name, Style style, Hyperlink hyperlink): base(style, hyperlink)
		{
			_name= name;
		}

		//=========================================================================
		public override AtomType Type {
			get { return AtomType.MergeCode; }
		}
		public string Name {
			get { return _name; }
		}

		//=========================================================================
		private string _name;
	}
}
