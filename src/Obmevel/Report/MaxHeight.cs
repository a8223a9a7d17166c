/*
 * Height mode that Image.Measure turns into the remaining height less the vertical spacings.
 */
using System;

namespace Obmevel.Report
{
    public class MaxHeight : Height
    {
        // Properties
        internal override HeightType Type { get { return HeightType.Max; } }
    }
}
