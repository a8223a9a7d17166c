/*
 * Holds a named target: its full name, the caption placed in the document, and a Destination built
 * by the constructor. There is no setter, so the property always returns that same object.
 */
using Obmevel.Report.Projection;

namespace Obmevel.Report.Targets
{
	//=================================================================================
	internal class Target
	{
		public Target(string name, string caption)
		{
			_name= name;
			_caption= caption;
			_destination= new Obmevel.Report.Projection.Destination();
		}

		//=========================================================================
		public string Name {
			get { return _name; }
		}
		public string Caption {
			get { return _caption; }
		}
		public Destination Destination {
			get { return _destination; }
		}

		//=========================================================================
		private string _name; // Полное имя ключа.
		private string _caption; // Имя, размещаемое в документе
		private Destination _destination; // Координаты ключа
	}
}
