/*
 * Base for measured text pieces, holding a width, height and ascent that stay 0 until layout code
 * sets them through the public setters.
 */
namespace Obmevel.Report.Text.Blocks
{
	//=================================================================================
	internal class Block
	{
		public Block()
		{
		}

		//=========================================================================
		public float Width {
			get { return _width; }
			set { _width= value; }
		}
		public float Height {
			get { return _height; }
			set { _height= value; }
		}
		public float Ascent {
			get { return _ascent; }
			set { _ascent= value; }
		}

		//=========================================================================
		protected float _width;
		protected float _height;
		protected float _ascent;
	}
}
