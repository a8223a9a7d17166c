namespace Obmevel.Report.IO.CS
{
	/// <summary>
	/// The opcodes of a recorded canvas stream as the C# writer reads them back: one per
	/// Canvas.Instruction, with the same values (1 = SetFont … 42 = Image).
	/// </summary>
	internal enum ActionType : byte
	{
		/// <summary>
		/// Values must stay equal to Canvas.Instruction. Inserting or reordering a member shifts
		/// every later opcode, and recorded streams are then read as the wrong actions.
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
		SaveClip,
		RestoreClip,
		SaveState,
		RestoreState,
		Transform,
		StartHyperlink1,
		StartHyperlink2,
		PauseHyperlink,
		ResumeHyperlink,
		EndHyperlink,
		HyperlinkArea,
		DrawString,
		DrawSpacing,
		DrawRectangle,
		DrawRoundRect,
		DrawLine,
		DrawLines,
		DrawPolygon,
		DrawEllipse,
		DrawArc,
		DrawPie,
		DrawChord,
		DrawCurve,
		DrawClosedCurve,
		DrawBezier,
		DrawBeziers,
		StartShape,
		MoveTo,
		LineTo,
		CurveTo,
		ClosePath,
		EndShape,
		DrawImage
	}
}
