/*
 * A plain List of Metric values that adds no members of its own.
 */
using System.Collections.Generic;

namespace Obmevel.TTF
{
    class MetricCollection : List<Metric>
    {
    }
}
