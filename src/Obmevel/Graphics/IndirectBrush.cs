/*
 * Abstract brushes that yield a DirectBrush through Bound over a position and size; their ToNative
 * returns null.
 */
namespace Obmevel.Graphics
{
    public abstract class IndirectBrush : Brush
    {
        public abstract DirectBrush Bound(float x, float y, float width, float height);
        public override System.Drawing.Brush ToNative()
        {
            return null;
        }
    }
}
