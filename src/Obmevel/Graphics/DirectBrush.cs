/*
 * Abstract brush base that declares no members of its own.
 */
namespace Obmevel.Graphics
{
    public abstract class DirectBrush : Brush
    {
    }
}
