/*
 * Lays out a table made of a header, footer, divider and a list of rows into report compositions,
 * and can spread it over several areas. GetBounds reports the narrowest and widest width the table
 * can take. Measure is a resumable state machine: it keeps _state, _marker, _freshBreak and
 * _bodyCounter between calls, so a call that returns BreakBefore or ContentBreak carries on from
 * the same row on the next call. Each successful pass builds an area composition holding the
 * header, a realm with the rows, the divider and the footer, in that order or with divider and
 * footer swapped. Reset rewinds the rows and counters, and Process walks a visitor over the table
 * and all its parts.
 */
using System;
using Obmevel.Graphics;
using Obmevel.Report.Projection;

namespace Obmevel.Report.Table
{
	//=================================================================================
	internal class Table : DecoratedBlock, ITable
	{
		//-----------------------------------------------------------------------------
		public Table(Report report): base(report)
		{
			// Each part receives the report and this table; the row list starts empty.
			_header= new Header(_report, this);
			_footer= new Footer(_report, this);
			_divider= new Divider(_report, this);
			_rows= new RowCollection();
		}

		//=========================================================================
		#region ITable members
		public override ElementType Type {
			get { return ElementType.Table; }
		}

		public IHeader Header {
			get { return _header; }
		}
		public IFooter Footer {
			get { return _footer; }
		}
		public IDivider Divider {
			get { return _divider; }
		}
		public RowCollection Rows {
			get { return _rows; }
		}
		public bool KeepSolid {
			get { return _keepSolid; }
			set { _keepSolid= value; }
		}
		public bool Stretch {
			get { return _stretch; }
			set { _stretch= value; }
		}
		public Pattern Pattern {
			get { return _pattern; }
		}
		/// <summary>
		/// The row gets the current pattern's row settings before it joins the list. Rows added
		/// while no pattern is set get none.
		/// </summary>
		public IRow AddRow()
		{
			Row row= new Row(_report, this);
			if (_pattern != null) {
				_pattern.Row.Apply(row);
			}
			_rows.Add(row);
			return row;
		}
		/// <summary>
		/// Passing null clears the stored pattern without applying anything, so later AddRow calls
		/// add unstyled rows.
		/// </summary>
		public void ApplyPattern(Pattern pattern)
		{
			_pattern= pattern;
			if (_pattern != null) {
				_pattern.Apply(this);
			}
		}
		#endregion // ITable members

		//=========================================================================
		#region Measure oriented members
		//-----------------------------------------------------------------------------
		public override Bounds GetBounds(Composition composition, IGraphics graphics)
		{
			// Both limits start at 0 and spaces starts with the left and right spacing; spaces is
			// added to both limits on return. For example, a fixed width of 200 with spacings 5
			// and 5 gives bounds (210, 210).
			float min= 0f, max= 0f;
			float spaces= _spacings.Left + _spacings.Right;
			//---
			switch (_width.Type) {
				case WidthType.Fixed:
					min= ((FixedWidth)_width).Value;
					max= min;
					break;
				// The maximum is a percentage of the scene width left after spacing, and the
				// minimum stays 0 unless the constraint lifts it. For example, scene 500, spacings
				// 10 and 10, Value 50 gives max 240 and returns (20, 260).
				case WidthType.Relative:
					RelativeWidth rw= (RelativeWidth)_width;
					max= composition.Scene.Width - spaces;
					max*= rw.Value/100;
					if (rw.Constraint != null){
						min= rw.Constraint.Apply(min);
						max= rw.Constraint.Apply(max);
					}
					break;
				case WidthType.Max:
					max= composition.Scene.Width - spaces;
					break;
				// Auto takes the largest Min and the largest Max over the header, footer and
				// divider when they have cells, and over every row. It then adds paddings and half
				// of each side's border pen width. For example, header (100, 300), one row (150,
				// 250), paddings 2 and 2, spacings 5 and 5, a left pen of width 1 and no right pen
				// give spaces 14.5 and bounds (164.5, 314.5).
				case WidthType.Auto:
					Bounds bounds= null;
					// Header
					if(_header.Cells.Count > 0){
						bounds= _header.GetBounds(composition, graphics);
						min= bounds.Min;
						max= bounds.Max;
					}
					// Footer
					if(_footer.Cells.Count > 0){
						bounds= _footer.GetBounds(composition, graphics);
						if(min < bounds.Min) min= bounds.Min;
						if(max < bounds.Max) max= bounds.Max;
					}
					// Devider
					if(_divider.Cells.Count > 0){
						bounds= _divider.GetBounds(composition, graphics);
						if(min < bounds.Min) min= bounds.Min;
						if(max < bounds.Max) max= bounds.Max;
					}
					// Rows
					foreach(Row row in _rows){
						bounds= row.GetBounds(composition, graphics);
						if(min < bounds.Min) min= bounds.Min;
						if(max < bounds.Max) max= bounds.Max;
					}
					// Paddings
					spaces+= _paddings.Left + _paddings.Right;
					// Borders
					if(_borders.Left.Pen != null) spaces+= _borders.Left.Pen.Width/2;
					if(_borders.Right.Pen != null) spaces+= _borders.Right.Pen.Width/2;
					break;
			}
			return new Bounds(min + spaces, max + spaces);
		}

		//-----------------------------------------------------------------------------
		public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode)
		{
			// area is the whole table body and realm is the part of it that receives rows. The
			// header, footer and divider are first measured into their own fake compositions so
			// their heights can be reserved.
			Composition area= null, realm= null;
			Composition headerArea= null, footerArea= null, dividerArea= null;
			//---
			float cellWidth= 0f;
			switch (_width.Type) {
				case WidthType.Fixed:
					cellWidth= ((FixedWidth)_width).Value;
					break;
				case WidthType.Relative:
					RelativeWidth rw= (RelativeWidth)_width;
					cellWidth= composition.Scene.Width - _spacings.Left - _spacings.Right;
					cellWidth*= rw.Value/100;
					if (rw.Constraint != null){
						cellWidth= rw.Constraint.Apply(cellWidth);
					}
					break;
				case WidthType.Max:
					cellWidth= composition.Scene.Width - _spacings.Left - _spacings.Right;
					break;
				// GetBounds already includes the spacings, so they are taken back off to get the
				// width inside them.
				case WidthType.Auto:
					// Ширину контейнера устанавливаем на изначально достаточную.
					cellWidth= GetBounds(composition, graphics).Fit(composition.Scene.Width) - _spacings.Left - _spacings.Right;
					break;
			}
			// Clamp for spacings wider than the scene, or a constraint that goes negative.
			if (cellWidth < 0) cellWidth= 0;
			// This value stays only for Auto height in MasterFlush mode, which gives the rows
			// practically unlimited room.
			float cellHeight= 65535f;
			switch (_height.Type) {
				case HeightType.Fixed:
					cellHeight= ((FixedHeight)_height).Value;
					break;
				// Relative height is a share of the height still free in the parent
				// (ResidualHeight), not of its full height.
				case HeightType.Relative:
					RelativeHeight rh= (RelativeHeight)_height;
					cellHeight= composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
					cellHeight*= rh.Value/100;
					if (rh.Constraint != null){
						cellHeight= rh.Constraint.Apply(cellHeight);
					}
					break;
				case HeightType.Max:
					cellHeight= composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
					break;
				case HeightType.Auto:
					if (mode != MeasureMode.MasterFlush) {
						cellHeight= composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
					}
					break;
			}
			if (cellHeight < 0) cellHeight= 0;
			// Each state either returns or sets the next state and breaks back into this loop.
			// Once End is reached, every further call returns Ok at once.
			while (true) {
				switch (_state) {
					case MeasureState.End: {
							return MeasureResult.Ok;
						}
					// Start and FreshBreak differ only in _freshBreak. FreshBreak is the state
					// stored before a break is returned, so the next call knows it begins on a
					// new, empty area. Flush mode ends quietly when no height is left, and
					// MasterFlush always builds.
					case MeasureState.Start: {
							_freshBreak= false;
							switch (mode) {
								case MeasureMode.Normal: {
										_state= MeasureState.CheckOffset;
										break;
									}
								case MeasureMode.Flush: {
										if (composition.ResidualHeight > 0f) {
											_state= MeasureState.Create;
										}else {
											_state= MeasureState.End;
										}
										break;
									}
								case MeasureMode.MasterFlush: {
										_state= MeasureState.Create;
										break;
									}
							}
							break;
						}
					case MeasureState.FreshBreak: {
							_freshBreak= true;
							switch (mode) {
								case MeasureMode.Normal: {
										_state= MeasureState.CheckOffset;
										break;
									}
								case MeasureMode.Flush: {
										if (composition.ResidualHeight > 0f) {
											_state= MeasureState.Create;
										}else {
											_state= MeasureState.End;
										}
										break;
									}
								case MeasureMode.MasterFlush: {
										_state= MeasureState.Create;
										break;
									}
							}
							break;
						}
					// The table needs its vertical spacing, plus the cell height when height is
					// not Auto. For example, spacings 4 and 4, a fixed height of 100 and 90 free
					// gives 108 > 90, so it returns BreakBefore and retries later as a fresh
					// break.
					case MeasureState.CheckOffset: {
							float checkHeight= _spacings.Top + _spacings.Bottom;
							if (_height.Type != HeightType.Auto) checkHeight+= cellHeight;
							if (composition.ResidualHeight < checkHeight) {
								_state= MeasureState.FreshBreak;
								return MeasureResult.BreakBefore;
							}
							_state= MeasureState.Create;
							break;
						}
					// Outside a panel the area goes below the parent's used height, offset by
					// spacing. Inside a panel, Left, Top and Angle come from the panel's attached
					// properties, each defaulting to 0.
					case MeasureState.Create: {
							area= new Composition();
							area.Parent= composition;
							area.Left= composition.Scene.Left;
							area.Top= composition.Scene.Top;
							area.Width= cellWidth;
							area.Height= cellHeight;
							area.Borders= _borders;
							area.Spacings= _spacings;
							area.Paddings= _paddings;
							area.Background= _background;
							if (_panel == null){
								area.Left+= _spacings.Left;
								area.Top+= composition.ActiveHeight + _spacings.Top;
							}else {
								PropertyCollection pc= _panel.AttachedProperties[this];
								area.Left+= pc.GetValue("Left", 0f);
								area.Top+= pc.GetValue("Top", 0f);
								area.RotationAngle= pc.GetValue("Angle", 0f);
							}
							area.ResetScene();
							realm= new Composition();
							realm.Parent= area;
							realm.Left= area.Scene.Left;
							realm.Top= area.Scene.Top;
							realm.Width= area.Scene.Width;
							realm.Height= area.Scene.Height;
							// The next state is chosen before the header, footer and divider are
							// reserved, because the footer and divider checks below read it.
							// Layout allows breaking between rows; Flush puts every remaining row
							// in one area.
							if (mode == MeasureMode.Normal && _height.Type == HeightType.Auto) {
								_state= MeasureState.Layout;
							}else {
								_state= MeasureState.Flush;
							}
							// Header
							if (_header.Cells.Count > 0) {
								// A header that does not repeat is reserved only while no body has
								// been emitted, so it appears on the first area only. Its
								// composition is cut down to the header's used height plus its
								// spacings, and that height is taken off the realm.
								if (_header.Repeat || _bodyCounter == 0) {
									headerArea= new Composition();
									headerArea.Parent= area;
									headerArea.Fake= true;
									headerArea.Left= area.Scene.Left;
									headerArea.Top= area.Scene.Top;
									headerArea.Width= area.Scene.Width;
									headerArea.Height= area.Scene.Height;
									headerArea.ResetScene();
									_header.Reset();
									_header.Measure(headerArea, graphics, MeasureMode.MasterFlush);
									headerArea.Height= _header.ActiveHeight + _header.Spacings.Top + _header.Spacings.Bottom;
									realm.Height-= headerArea.Height;
								}
							}
							// Footer
							if (_footer.Cells.Count > 0) {
								// In Layout state a footer that does not repeat is not reserved
								// here. It is reserved only when the last row is reached.
								if (_footer.Repeat || _state == MeasureState.Flush) {
									footerArea= new Composition();
									footerArea.Parent= area;
									footerArea.Fake= true;
									footerArea.Left= area.Scene.Left;
									footerArea.Top= area.Scene.Top;
									footerArea.Width= area.Scene.Width;
									footerArea.Height= area.Scene.Height;
									footerArea.ResetScene();
									_footer.Reset();
									_footer.Measure(footerArea, graphics, MeasureMode.MasterFlush);
									footerArea.Height= _footer.ActiveHeight + _footer.Spacings.Top + _footer.Spacings.Bottom;
									realm.Height-= footerArea.Height;
								}
							}
							// Divider
							if (_divider.Cells.Count > 0) {
								// The divider is reserved only in Layout state, since only a
								// layout pass can end in a break that shows it.
								if (_state == MeasureState.Layout) {
									dividerArea= new Composition();
									dividerArea.Parent= area;
									dividerArea.Fake= true;
									dividerArea.Left= area.Scene.Left;
									dividerArea.Top= area.Scene.Top;
									dividerArea.Width= area.Scene.Width;
									dividerArea.Height= area.Scene.Height;
									dividerArea.ResetScene();
									_divider.Reset();
									_divider.Measure(dividerArea, graphics, MeasureMode.MasterFlush);
									dividerArea.Height= _divider.ActiveHeight + _divider.Spacings.Top + _divider.Spacings.Bottom;
									realm.Height-= dividerArea.Height;
								}
							}
							// Called once the header, footer and divider heights have been taken
							// off the realm.
							realm.ResetScene();
							break;
						}
					case MeasureState.Layout: {
							bool isBreak= false;
							Row contentBreakRow= null;
							// k starts at _marker, the first row not yet placed by an earlier
							// call.
							int k= _marker;
							int count= _rows.Count;
							// Layout
							if (_keepSolid) {
								// Если KeepSolid=True
								while (isBreak == false && k < count) {
									Row row= _rows[k];
									// Before the last row, a footer that does not repeat is
									// reserved, if any room is left. Both the realm's height and
									// its scene height shrink, and neither goes below 0.
									if (k == count - 1 && _footer.Cells.Count > 0 && !_footer.Repeat) {
										// Если последняя строка, оставим место для Footer в случае, если на странице есть место.
										footerArea= new Composition();
										footerArea.Parent= area;
										footerArea.Fake= true;
										footerArea.Left= area.Scene.Left;
										footerArea.Top= area.Scene.Top;
										footerArea.Width= area.Scene.Width;
										footerArea.Height= area.Scene.Height;
										footerArea.ResetScene();
										_footer.Reset();
										_footer.Measure(footerArea, graphics, MeasureMode.MasterFlush);
										footerArea.Height= _footer.ActiveHeight + _footer.Spacings.Top + _footer.Spacings.Bottom;
										realm.Height-= footerArea.Height;
										realm.Scene.Height-= footerArea.Height;
										if (realm.Height < 0) realm.Height= 0;
										if (realm.Scene.Height < 0) realm.Scene.Height= 0;
									}
									MeasureResult mrRow= row.Measure(realm, graphics, MeasureMode.Normal);
									// contentBreakRow tracks the last row that placed some
									// content; it is the row stretched later when Stretch is on.
									if (mrRow != MeasureResult.BreakBefore) {
										contentBreakRow= row;
									}
									if (mrRow == MeasureResult.BreakBefore || mrRow == MeasureResult.ContentBreak) {
										// Строки нет
										if (_freshBreak == false) {
											// Если это был не холодный переход
											//---
											// Т.к. строка не уместилась, сбрасываем все строки текущей области на текущем бите
											for (int j= _marker; j <= k; j++) {
												row= _rows[j];
												row.Reset();
											}
											// И возвращаем разрыв на новую область в этом же бите.
											_state= MeasureState.FreshBreak;
											return MeasureResult.BreakBefore;
										}else {
											// On a fresh area, only a first row that cannot start
											// at all sends the table on. Otherwise the rows placed
											// so far stay and the pass stops with a break.
											if (_marker == k && mrRow == MeasureResult.BreakBefore) {
												// Если это холодный переход и это первая строка на области,
												// но она не уместилась, уносим на следующую область.
												_state= MeasureState.FreshBreak;
												return MeasureResult.BreakBefore;
											}
											// Выходим, т.к. строка не уместилась
											isBreak= true;
										}
									}else if (mrRow == MeasureResult.Ok) {
										k++;
									}
								}
							}else {
								// Если KeepSolid=False
								bool virginBreak= _freshBreak;
								int keepWithNextMarker= -1;
								while (isBreak == false && k < count) {
									Row row= _rows[k];
									if (k == count - 1 && _footer.Cells.Count > 0 && !_footer.Repeat) {
										// Если последняя строка, оставим место для Footer в случае, если на странице есть место.
										footerArea= new Composition();
										footerArea.Parent= area;
										footerArea.Fake= true;
										footerArea.Left= area.Scene.Left;
										footerArea.Top= area.Scene.Top;
										footerArea.Width= area.Scene.Width;
										footerArea.Height= area.Scene.Height;
										footerArea.ResetScene();
										_footer.Reset();
										_footer.Measure(footerArea, graphics, MeasureMode.MasterFlush);
										footerArea.Height= _footer.ActiveHeight + _footer.Spacings.Top + _footer.Spacings.Bottom;
										realm.Height-= footerArea.Height;
										realm.Scene.Height-= footerArea.Height;
										if (realm.Height < 0) realm.Height= 0;
										if (realm.Scene.Height < 0) realm.Scene.Height= 0;
									}
									// The realm's layout is marked at the start of a KeepWithNext
									// run so the whole run can be rolled back together.
									if (virginBreak == false && row.KeepWithNext == true && keepWithNextMarker == -1) {
										// Если принудительно разрешен разрыв и нам еще не встречались строки с KeepWithNext = true
										// и у текущей строки KeepWithNext = true, устанавливаем отметку на компоновку.
										keepWithNextMarker= k;
										realm.Mark();
									}
									MeasureResult mrRow= row.Measure(realm, graphics, MeasureMode.Normal);
									if (mrRow != MeasureResult.BreakBefore) {
										contentBreakRow= row;
									}
									if (mrRow != MeasureResult.Ok) {
										// A row that does not fit even an empty fresh area is
										// forced in with Flush and the pass moves past it. It
										// breaks only if rows remain.
										if (virginBreak == true && mrRow == MeasureResult.BreakBefore) {
											// Если это был холодный переход - принудительно компонуем строку
											row.Measure(realm, graphics, MeasureMode.Flush);
											keepWithNextMarker= -1;
											k++;
											// И разрешаем прогон, только если есть что еще компоновать, иначе - выходим
											if (k < count) isBreak= true;
										}else {
											if (_marker == k && mrRow == MeasureResult.BreakBefore) {
												// Если это первая строка на области и она не уместилась, уносим на следующую область с холодным переходом.
												_state= MeasureState.FreshBreak;
												return MeasureResult.BreakBefore;
											}
											if (mrRow == MeasureResult.BreakBefore || mrRow == MeasureResult.ContentBreak) {
												// Если строка не уместилась, сбрасываем некоторое кол-во подряд идущих row
												// с признаком KeepWithNext = true, чтобы перенести на другую область
												if (keepWithNextMarker >= 0 && (row.KeepWithNext == true || mrRow == MeasureResult.BreakBefore)) {
													realm.Rollback();
													for (int j= keepWithNextMarker; j <= k; j++) {
														row= _rows[j];
														row.Reset();
													}
													k= keepWithNextMarker;
													keepWithNextMarker= -1;
													if (k > 0) {
														contentBreakRow= _rows[k - 1];
													}else {
														contentBreakRow= null;
													}
												}
											}else {
												// Any other result that is not Ok closes the run
												// without a rollback.
												keepWithNextMarker= -1;
											}
											isBreak= true;
										}
									}else {
										k++;
										virginBreak= false;
									}
									// A row without KeepWithNext ends any open run.
									if (row.KeepWithNext == false) keepWithNextMarker= -1;
								}
							}
							// Create
							bool isEmpty= (realm.Content.Count == 0) ? true : false;
							if (isEmpty == false) {
								composition.Content.Add(area);
								_bodyCounter++;
								if (headerArea != null) {
									area.Content.Add(headerArea);
									headerArea.Parent= area;
									headerArea.Top= area.Scene.Top + area.ActiveHeight;
									area.ActiveHeight+= headerArea.Height;
								}
								area.Content.Add(realm);
								realm.Parent= area;
								// Without Stretch the realm shrinks to its used height. With
								// Stretch the last content row fills it, and an unused divider
								// reservation is given back first when the table ended here.
								if (_stretch == false) {
									if (realm.ResidualHeight > 0) {
										realm.Height-= realm.ResidualHeight;
									}
								}else if (contentBreakRow != null) {
									if (dividerArea != null && isBreak == false) {
										realm.Height+= dividerArea.Height;
										realm.Scene.Height+= dividerArea.Height;
									}
									contentBreakRow.Stretch(realm);
								}
								realm.Top= area.Scene.Top + area.ActiveHeight;
								area.ActiveHeight+= realm.Height;
								realm.ResetScene();
								// The divider appears only when the table continues on another
								// area. An inner divider goes before the footer and an outer one
								// after it.
								if (_divider.Inner && dividerArea != null) {
									if (isBreak == true) {
										area.Content.Add(dividerArea);
										dividerArea.Parent= area;
										dividerArea.Top= area.Scene.Top + area.ActiveHeight;
										area.ActiveHeight+= dividerArea.Height;
									}
								}
								if (footerArea != null) {
									// A footer that does not repeat is shown only on the area
									// where the table ends.
									if (_footer.Repeat || isBreak == false) {
										area.Content.Add(footerArea);
										footerArea.Parent= area;
										footerArea.Top= area.Scene.Top + area.ActiveHeight;
										area.ActiveHeight+= footerArea.Height;
									}
								}
								if (_divider.Inner == false && dividerArea != null) {
									if (isBreak == true) {
										area.Content.Add(dividerArea);
										dividerArea.Parent= area;
										dividerArea.Top= area.Scene.Top + area.ActiveHeight;
										area.ActiveHeight+= dividerArea.Height;
									}
								}
								// Trim the area to its used height; inside a panel the parent's
								// used height is not advanced.
								if (area.ResidualHeight > 0) {
									area.Height-= area.ResidualHeight;
								}
								if (_panel == null) {
									composition.ActiveHeight+= area.Height + _spacings.Top + _spacings.Bottom;
								}
							}
							// _marker keeps the next row to place. A break returns ContentBreak
							// with FreshBreak stored for the next call.
							_marker= k;
							if (isBreak == true) {
								_state= MeasureState.FreshBreak;
								return MeasureResult.ContentBreak;
							}else {
								_state= MeasureState.End;
							}
							break;
						}
					// Flush lays out all remaining rows in MasterFlush mode without break checks
					// and always adds the area.
					case MeasureState.Flush: {
							int k= _marker;
							int count= _rows.Count;
							// Layout
							while (k < count) {
								Row row= _rows[k];
								row.Measure(realm, graphics, MeasureMode.MasterFlush);
								k++;
							}
							// Create
							composition.Content.Add(area);
							_bodyCounter++;
							if (headerArea != null) {
								area.Content.Add(headerArea);
								headerArea.Parent= area;
								headerArea.Top= area.Scene.Top + area.ActiveHeight;
								area.ActiveHeight+= headerArea.Height;
							}
							// With Auto height the realm shrinks to its content. Otherwise it
							// takes the area's free height minus the footer, so the footer lands
							// at the bottom. A realm of zero height or less is left out.
							if (_height.Type == HeightType.Auto) {
								if (realm.ResidualHeight > 0) {
									realm.Height-= realm.ResidualHeight;
								}
							}else {
								if (footerArea != null) {
									realm.Height= area.ResidualHeight - footerArea.Height;
								}else {
									realm.Height= area.ResidualHeight;
								}
							}
							if (realm.Height > 0) {
								area.Content.Add(realm);
								realm.Parent= area;
								realm.Top= area.Scene.Top + area.ActiveHeight;
								area.ActiveHeight+= realm.Height;
								realm.ResetScene();
							}
							if (footerArea != null) {
								area.Content.Add(footerArea);
								footerArea.Parent= area;
								footerArea.Top= area.Scene.Top + area.ActiveHeight;
								area.ActiveHeight+= footerArea.Height;
							}
							if (_height.Type == HeightType.Auto && area.ResidualHeight > 0) {
								area.Height-= area.ResidualHeight;
							}
							if (_panel == null) {
								composition.ActiveHeight+= area.Height + _spacings.Top + _spacings.Bottom;
							}
							_marker= k;
							_state= MeasureState.End;
							break;
						}
				}
			}
		}

		//-----------------------------------------------------------------------------
		public override void Reset()
		{
			foreach (Row row in _rows) {
				row.Reset();
			}
			_bodyCounter= 0;
			_marker= 0;
			base.Reset();
		}

		//-----------------------------------------------------------------------------
		public override void Process(Visitor visitor)
		{
			visitor.Process(this);
			_header.Process(visitor);
			_footer.Process(visitor);
			_divider.Process(visitor);
			foreach (Row row in _rows) {
				row.Process(visitor);
			}
			visitor.Exit(this);
		}
		#endregion // Measure oriented members

		//=========================================================================
		private Header _header;
		private Footer _footer;
		private Divider _divider;
		private RowCollection _rows;
		private bool _keepSolid;
		private bool _stretch;
		private Pattern _pattern;

		/// <summary>
		/// Counts the bodies emitted since Reset. Zero means the next area is the first, which gets
		/// a non-repeating header.
		/// </summary>
		private int _bodyCounter;
		/// <summary>
		/// Index of the first row not yet laid out.
		/// </summary>
		private int _marker;
	}
}
