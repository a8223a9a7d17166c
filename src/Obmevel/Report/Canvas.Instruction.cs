namespace Obmevel.Report
{
	partial class Canvas
	{
		/// <summary>
		/// Opcodes of the recorded canvas stream, one byte each (written by Canvas,
		/// replayed by Projection.Canvas.CanvasArea).
		/// </summary>
		internal enum Instruction : byte
		{
			/// <summary>
			/// Opcodes count up from 1 in declaration order and are stored as one byte. Inserting
			/// or reordering members shifts every later value and breaks the replay of streams
			/// already recorded.
			/// </summary>
			SetFont = 1,
			ResetFont,
			SetBrush,
			ResetBrush,
			SetPen,
			ResetPen,
			SetTextPosition,
			SetCharSpacing,
			SetAlternateFill,
			Clip,
			ResetClip,
			SaveState,
			RestoreState,
			Transform,
			Anchor,
			PageAnchor,
			PauseAnchor,
			ResumeAnchor,
			EndAnchor,
			HyperlinkArea,
			String,
			Spacing,
			Rectangle,
			RoundRect,
			Line,
			Lines,
			Polygon,
			Ellipse,
			Arc,
			Pie,
			Chord,
			Curve,
			ClosedCurve,
			Bezier,
			Beziers,
			StartShape,
			MoveTo,
			LineTo,
			CurveTo,
			ClosePath,
			EndShape,
			Image

		} // Enum Instruction
	}

} // Namespace Obmevel.Report
