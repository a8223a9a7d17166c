/*
 * A single QuickList entry, measured as a resumable state machine into a QuickTextComposition
 * inside the list's composition. Measure splits the content into units once, then places what
 * fits. It returns ContentBreak to continue in a later area, or BreakBefore to restart in a fresh
 * area. _state, _marker and _freshBreak keep progress between calls, and Flush modes skip the fit
 * checks. Reset must run before measuring from the start again.
 */
using System;
using Obmevel;
using Obmevel.Graphics;
using Obmevel.Utils;

using Obmevel.Report.QuickList;
using Obmevel.Report.QuickText;

namespace Obmevel.Report.QuickList
{
	#region - Item -

	internal class Item : Element, IItem
	{
		#region fields

		private QuickList _list;
		private string _content;
		private bool _keepSolid;
		private bool _keepWithNext;
		private int _index;
		/// <summary>
		/// True until a non-empty piece has been placed, so only the first visible piece gets the
		/// bullet.
		/// </summary>
		private bool _showBullet;
		private UnitCollection _units;
		/// <summary>
		/// Index into _units where the next piece resumes after a content break.
		/// </summary>
		private int _marker;

		#endregion

		#region constructors

		public Item(Report report, QuickList list, string content)
			: base(report)
		{
			_list = list;
			_content = content;
			_showBullet = true;
		}

		#endregion

		#region properties

		public override ElementType Type
		{
			get { return ElementType.QuickListItem; }
		}

		public QuickList List
		{
			get { return _list; }
		}

		public string Content
		{
			get { return _content; }
		}

		public bool KeepSolid
		{
			get { return _keepSolid; }
			set { _keepSolid = value; }
		}

		public bool KeepWithNext
		{
			get { return _keepWithNext; }
			set { _keepWithNext = value; }
		}

		public int Index
		{
			get { return _index; }
			set { _index = value; }
		}

		#endregion

		#region methods

		public override MeasureResult Measure(Projection.Composition composition, IGraphics graphics, MeasureMode mode)
		{
			Projection.QuickText.QuickTextComposition item = null;

			// The font is set before ComposeUnits, since unit widths depend on it.
			graphics.Font = _list.Font;
			graphics.CharSpacing = 0F;

			while (true)
				switch (_state)
				{
					case MeasureState.Start:
						_freshBreak = false;
						switch (mode)
						{
							case MeasureMode.Normal:
								_state = MeasureState.CheckOffset;
								break;
							case MeasureMode.Flush:
							case MeasureMode.MasterFlush:
								_state = MeasureState.Create;
								break;
						}
						// Units are composed once per run; resumed calls reuse them, because
						// _marker indexes into them.
						if (_units == null) _units = QuickText.QuickText.ComposeUnits(_content, graphics);
						continue;
					// Reached on the call after a break was returned, meaning this item now starts
					// in a fresh area.
					case MeasureState.FreshBreak:
						_freshBreak = true;
						switch (mode)
						{
							case MeasureMode.Normal:
								_state = MeasureState.CheckOffset;
								continue;
							case MeasureMode.Flush:
							case MeasureMode.MasterFlush:
								_state = MeasureState.Create;
								continue;
						}
						break;
					case MeasureState.CheckOffset:
						// Negative residual height means the area is already overfilled, so a new
						// one is requested.
						if (composition.ResidualHeight < 0F)
						{
							_state = MeasureState.FreshBreak;
							return MeasureResult.BreakBefore;
						}
						else
						{
							_state = MeasureState.Create;
							continue;
						}
                    case MeasureState.Create:
                        item = new Projection.QuickText.QuickTextComposition(_list.Font, _list.Brush);
                        item.Fake = true;
                        item.Parent = composition;
                        item.Left = composition.Scene.Left;
                        item.Top = composition.Scene.Top + composition.ActiveHeight;
                        item.Width = composition.Scene.Width;
                        item.Height = composition.ResidualHeight;
                        // The gutter holds one '0' per digit of the list's item count plus a dot.
                        // With 12 items the loop runs for 12 and 1, giving "00.", so every number
                        // in the list gets the same indent.
                        if (_list.Numbered)
                        {
                            item.Number = _index + 1;
                            CharBuffer lengthBuffer = new CharBuffer();
                            for (int j = _list.Items.Count; j > 0; j /= 10)
                            {
                                lengthBuffer.Add('0');
                            }
                            lengthBuffer.Add('.');
                            item.OffsetX = graphics.FontMetrics.Height + graphics.StringWidth(lengthBuffer.ToString());
                        }
                        else
                        {
                            // Unnumbered lists reserve the bullet character's width plus the font
                            // height.
                            item.OffsetX = graphics.FontMetrics.Height + graphics.CharWidth('●');
                        }
                        item.ResetScene();
						switch (mode)
						{
							case MeasureMode.Normal:
								_state = MeasureState.Layout;
								break;
							case MeasureMode.Flush:
							case MeasureMode.MasterFlush:
								_state = MeasureState.Flush;
								break;
						}
						continue;
					case MeasureState.Layout:
						bool contentBreak = false;
						int i = _marker;
						// KeepSolid accepts a split only in a fresh area; otherwise it returns
						// BreakBefore so the whole item moves on.
						if (_keepSolid)
						{
							MeasureResult whole = QuickText.QuickText.ComposeBody(item, graphics, _units, 0F, 0F, ref i, false);
							if (whole == MeasureResult.BreakBefore)
							{
								_state = MeasureState.FreshBreak;
								return MeasureResult.BreakBefore;
							}
							else if (whole == MeasureResult.ContentBreak)
							{
								if (!_freshBreak)
								{
									_state = MeasureState.FreshBreak;
									return MeasureResult.BreakBefore;
								}
								contentBreak = true;
							}
						}
						else
						{
							MeasureResult whole = QuickText.QuickText.ComposeBody(item, graphics, _units, 0F, 0F, ref i, false);
							if (whole == MeasureResult.BreakBefore || whole == MeasureResult.ContentBreak)
							{
								// Nothing fit even in a fresh area, so the lines are cleared and
								// recomposed with the forcing flag the Flush state also uses,
								// placing content instead of breaking again.
								if (_freshBreak && whole == MeasureResult.BreakBefore)
								{
									item.Lines.Clear();
                                    QuickText.QuickText.ComposeBody(item, graphics, _units, 0F, 0F, ref i, true);
								}
								else if (whole == MeasureResult.BreakBefore)
								{
									_state = MeasureState.FreshBreak;
									return MeasureResult.BreakBefore;
								}
								else
									contentBreak = true;
							}
						}
						composition.Content.Add(item);
						if (_showBullet && !(item.Empty))
						{
							item.ShowBullet = true;
							_showBullet = false;
						}

						// Shrinks the piece to the height its text actually used.
						if( item.ResidualHeight > 0F)
						    item.Height -= item.ResidualHeight;
						item.ResetScene();

						// Advances the parent's fill height so the next item is placed below this
						// one.
						composition.ActiveHeight += item.Height;

						// attach file to item
						if (_report.FileBuffer != null)
							item.Attach(_report.FileBuffer);

						// Saves the resume point for the next call.
						_marker = i;
						if (contentBreak)
						{
							_state = MeasureState.FreshBreak;
							return MeasureResult.ContentBreak;
						}
						else
						{
							_state = MeasureState.End;
							continue;
						}
					// Forces the remaining units in with no fit checks, then ends.
					case MeasureState.Flush:
						i = _marker;
						QuickText.QuickText.ComposeBody(item, graphics, _units, 0F, 0F, ref i, true);
						composition.Content.Add(item);
						if (_showBullet && !(item.Empty))
						{
							item.ShowBullet = true;
							_showBullet = false;
						}
						if (item.ResidualHeight > 0F)
						    item.Height -= item.ResidualHeight;
						item.ResetScene();

						composition.ActiveHeight += item.Height;

						_marker = i;

						// attach file to item
						if (_report.FileBuffer != null)
							item.Attach(_report.FileBuffer);

						_state = MeasureState.End;
						break;
					case MeasureState.End:
						// Drops the units so a later measuring run composes them again.
						_units = null;
						return MeasureResult.Ok;
				}
		}

		/// <summary>
		/// Restores bullet, units and resume point so the item can be measured again from the
		/// beginning.
		/// </summary>
		public override void Reset()
		{
			_showBullet = true;
			_units = null;
			_marker = 0;

			base.Reset();
		}

		public override void Process(Visitor visitor)
		{
			// you can't pass it down to QuickTextComposition
			// otherwise list item will be drawn for each QuickTextComposition
			visitor.Process(this);
			visitor.Exit(this);
		}

		#endregion
	}

	#endregion
}
