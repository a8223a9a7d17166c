/*
 * Height spec whose Type reports HeightType.Auto; Height.Parse returns it for "Auto".
 */
using System;

namespace Obmevel.Report
{
	public class AutoHeight : Height
	{
		internal override HeightType Type
		{
			get { return HeightType.Auto; }
		}
	}
}
