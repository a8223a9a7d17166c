/*
 * A list of brushes with no members beyond List<Brush>.
 */
namespace Obmevel.Graphics
{
    public class BrushCollection : System.Collections.Generic.List<Brush>
    {
    }
}
