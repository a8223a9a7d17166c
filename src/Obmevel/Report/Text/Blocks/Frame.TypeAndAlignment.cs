/*
 * Declares internal frame enums and the interface IFrame, whose only member reports whether a
 * frame holds a character or an image. FrameAlignment lists left and right.
 */
using System;
using Obmevel.Graphics;
using Obmevel.Report.Text.Atoms;

namespace Obmevel.Report.Text.Blocks
{
	internal enum FrameAlignment
	{
		Left,
		Right
	}

	//Image or char
	internal enum FrameType
	{
		Char,
		Image
	}

	internal interface IFrame
	{
		FrameType Type { get; }
	}
}
