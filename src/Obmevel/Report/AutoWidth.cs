/*
 * Width spec whose Type reports WidthType.Auto; Width.Parse returns it for "Auto".
 */
using System;

namespace Obmevel.Report
{
	public class AutoWidth : Width
	{
		internal override WidthType Type
		{
			get { return WidthType.Auto; }
		}
	}
}
