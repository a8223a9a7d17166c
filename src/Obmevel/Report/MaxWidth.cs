/*
 * Width mode that Measure turns into the scene width less the horizontal spacings.
 */
using System;

namespace Obmevel.Report
{
    public class MaxWidth : Width
    {
        // Properties
        internal override WidthType Type { get { return WidthType.Max; } }
    }
}
