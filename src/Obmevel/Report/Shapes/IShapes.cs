/*
 * Declares the collection through which each placed surface adds drawing primitives, one
 * parameterless Add method per shape interface in this namespace.
 */
namespace Obmevel.Report.Shapes
{
	public interface IShapes
	{
		ILabel AddLabel();

		ILine AddLine();

		IPolyline AddPolyline();
		IPolygon AddPolygon();

		IRectangle AddRectangle();

		IEllipse AddEllipse();
		IArc AddArc();
		IPie AddPie();

		IPath AddPath();
	}
}
