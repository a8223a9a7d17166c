/*
 * The panel and segment loaders share one loop. Each reads the element's own attributes and,
 * unless the element is empty, walks its children with Next. Every child name is mapped to a short
 * code through a symbol table, the loop stops at the end tag whose code is 1, and start tags are
 * dispatched by code. Decoration is collected into a PropertyCollection, first from the compact
 * attributes, then from the dotted attributes, then from child elements, so later forms override
 * earlier ones. It is applied only after the loop, and only for parts that were given.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Obmevel.Utils;

namespace Obmevel.Report.IO.XML
{
	// The section panels the section loader calls (footer, stationery, decoration, page) on the
	// model of LoadHeader, and the segment with its header (the footer is LoadSegmentFooter).
	internal partial class Reader
	{
		private void LoadFooter(Section.IFooter footer)
		{
			// A missing Height attribute writes 0, whereas a missing Repeat keeps the footer's
			// current value.
			footer.Height = GetAttribute("Height", 0.0f);
			footer.Repeat = GetAttribute("Repeat", footer.Repeat);
			// The cast requires the footer object to be a Panel. A null callback means the
			// footer's children are limited to the shared codes 2 to 23.
			LoadPanel((Panel)footer, _footerSymbols, null);
		}

		private void LoadStationery(Section.IStationery stationery)
		{
			stationery.Repeat = GetAttribute("Repeat", stationery.Repeat);
			LoadPanel((Panel)stationery, _stationerySymbols, null);
		}

		private void LoadDecoration(Section.IDecoration decoration)
		{
			decoration.Rear = GetAttribute("Rear", decoration.Rear);
			decoration.MasterRange = GetAttribute("MasterRange", decoration.MasterRange);
			LoadPanel((Panel)decoration, _decorationSymbols, delegate(short symbol)
			{
				// Every child code above 23 in the decoration table adds a range; the symbol is
				// not inspected, and Start and End default to 0.
				decoration.AddRange(GetAttribute("Start", 0), GetAttribute("End", 0));
			});
		}

		private void LoadPage(Section.IPage page)
		{
			page.Blank = GetAttribute("Blank", page.Blank);
			page.Width = GetAttribute("Width", page.Width);
			page.Height = GetAttribute("Height", page.Height);
			PropertyCollection properties = new PropertyCollection();
			// Each decoration part is read first from its compact attribute and then from its
			// dotted attributes, so "Borders.Left" overrides the matching side of "Borders".
			LoadBorders("Borders", properties, Converter.Split(GetAttribute("Borders")));
			LoadBorders("Borders", "Borders", properties);
			LoadSpacings("Spacings", properties, Converter.Split(GetAttribute("Spacings")));
			LoadSpacings("Spacings", "Spacings", properties);
			LoadPaddings("Paddings", properties, Converter.Split(GetAttribute("Paddings")));
			LoadPaddings("Paddings", "Paddings", properties);
			LoadBackground("Background", properties, Converter.Split(GetAttribute("Background")));
			LoadBackground("Background", "Background", properties);
			// The callback writes into the same properties collection, so child elements processed
			// during LoadPanel override both attribute forms before the Get calls below.
			LoadPanel((Panel)page, _pageSymbols, delegate(short symbol)
			{
				switch (symbol)
				{
					// Codes 24 to 27 are the page's decoration children, read from the child's own
					// attributes with an empty path.
					case 24: LoadBorders("Borders", "", properties); break;
					case 25: LoadSpacings("Spacings", "", properties); break;
					case 26: LoadPaddings("Paddings", "", properties); break;
					case 27: LoadBackground("Background", "", properties); break;
				}
			});
			Borders borders = GetBorders("Borders", properties);
			Spacings spacings = GetSpacings("Spacings", properties);
			Paddings paddings = GetPaddings("Paddings", properties);
			Background background = GetBackground("Background", properties);
			// Only parts that were given replace the page's values; a Get that found nothing
			// returns null and leaves the current value.
			if (borders != null) page.Borders = borders;
			if (spacings != null) page.Spacings = spacings;
			if (paddings != null) page.Paddings = paddings;
			if (background != null) page.Background = background;
		}

		// The children of a panel: codes 2 to 23 are the positioned elements and shapes of the
		// header's table; the codes after them go to the panel's own loader.
		private void LoadPanel(Panel panel, Dictionary<string, short> symbols, Action<short> more)
		{
			// An empty element has no end tag; without this return, Next would read on into the
			// siblings and the parent's content.
			if (_reader.IsEmptyElement) return;
			while (Next())
			{
				// Names known to the vocabulary but absent from this panel's table are skipped,
				// including their end tags.
				if (!symbols.ContainsKey(_reader.Name)) continue;
				short symbol = symbols[_reader.Name];
				if (_reader.NodeType == XmlNodeType.EndElement)
				{
					// Code 1 is the panel's own element, so its end tag ends the panel; end tags
					// of children are skipped.
					if (symbol == 1) return;
					continue;
				}
				// Codes above 23 are not positioned elements; they go to the panel-specific
				// callback and skip the Left, Top and Angle reads.
				if (symbol > 23) { more(symbol); continue; }
				// Read for every code from 2 to 23, defaulting to 0. The shape codes 14 to 22 call
				// their Add methods without these values.
				float left = GetAttribute("Left", 0.0f), top = GetAttribute("Top", 0.0f), angle = GetAttribute("Angle", 0.0f);
				switch (symbol)
				{
					case 2: LoadText(panel.AddText(left, top, angle)); break;
					case 3: LoadImage(panel.AddImage(GetImage(), left, top, angle)); break;
					case 4: LoadMetafile(panel.AddMetafile(GetMetafile(GetAttribute("Source")), left, top, angle)); break;
					case 5: LoadRule(panel.AddRule(left, top, angle)); break;
					case 6: LoadGroup(panel.AddGroup(left, top, angle)); break;
					case 7: LoadBand(panel.AddBand(left, top, angle)); break;
					case 8: LoadTable(panel.AddTable(left, top, angle)); break;
					case 9: LoadGrid(panel.AddGrid(left, top, angle)); break;
					case 10: LoadFlow(panel.AddFlow(left, top, angle)); break;
					case 11: LoadList(panel.AddList(left, top, angle)); break;
					case 12: LoadTree(panel.AddTree(left, top, angle)); break;
					case 13: LoadSite(panel.AddSite(left, top, angle)); break;
					case 14: LoadLabel(panel.AddLabel()); break;
					case 15: LoadLine(panel.AddLine()); break;
					case 16: LoadPolyline(panel.AddPolyline()); break;
					case 17: LoadPolygon(panel.AddPolygon()); break;
					case 18: LoadRectangle(panel.AddRectangle()); break;
					case 19: LoadEllipse(panel.AddEllipse()); break;
					case 20: LoadArc(panel.AddArc()); break;
					case 21: LoadPie(panel.AddPie()); break;
					case 22: LoadPath(panel.AddPath()); break;
					case 23: LoadCanvas(panel.AddCanvas(left, top, angle)); break;
				}
			}
		}

		// The image an element's Source, Converter and Compressor attributes name.
		private Graphics.Image GetImage()
		{
			// Source, Converter and Compressor all come from the current element; Converter and
			// Compressor are split into value lists before LoadImageConverter and
			// LoadImageCompressor receive them.
			return GetImage(GetAttribute("Source"), LoadImageConverter(Converter.Split(GetAttribute("Converter"))),
				LoadImageCompressor(Converter.Split(GetAttribute("Compressor"))));
		}

		private void LoadSegment(Segment.ISegment segment)
		{
			segment.Stretch = GetAttribute("Stretch", segment.Stretch);
			// LoadFrame reads the attribute forms before the child loop, so child decoration
			// elements override them.
			PropertyCollection properties = LoadFrame();
			if (!_reader.IsEmptyElement)
			{
				while (Next())
				{
					if (!_segmentSymbols.ContainsKey(_reader.Name)) continue;
					short symbol = _segmentSymbols[_reader.Name];
					if (_reader.NodeType == XmlNodeType.EndElement)
					{
						// A nested Segment start tag also has code 1, but case 1 recurses, and the
						// recursive call consumes the nested segment up to its own end tag. The
						// first code-1 end tag this loop sees is therefore its own.
						if (symbol == 1) break;
						continue;
					}
					switch (symbol)
					{
						case 1: LoadSegment(segment.AddSegment()); break;
						case 2: LoadAlignment("Alignment", "", properties); break;
						case 3: LoadBorders("Borders", "", properties); break;
						case 4: LoadSpacings("Spacings", "", properties); break;
						case 5: LoadPaddings("Paddings", "", properties); break;
						case 6: LoadBackground("Background", "", properties); break;
						case 7: LoadSegmentHeader(segment.AddHeader()); break;
						case 8: LoadSegmentFooter(segment.AddFooter()); break;
						case 9: LoadQuickText(segment.AddQuickText(GetAttribute("Content"))); break;
						case 10: LoadQuickImage(segment.AddQuickImage(GetImage())); break;
						case 11: LoadQuickList(segment.AddQuickList()); break;
						case 12: LoadQuickTable(segment.AddQuickTable()); break;
						case 13: LoadText(segment.AddText()); break;
						case 14: LoadImage(segment.AddImage(GetImage())); break;
						case 15: LoadMetafile(segment.AddMetafile(GetMetafile(GetAttribute("Source")))); break;
						case 16: LoadRule(segment.AddRule()); break;
						case 17: LoadGap(segment.AddGap()); break;
						case 18: LoadGroup(segment.AddGroup()); break;
						case 19: LoadChain(segment.AddChain()); break;
						case 20: LoadBand(segment.AddBand()); break;
						case 21: LoadTable(segment.AddTable()); break;
						case 22: LoadGrid(segment.AddGrid()); break;
						case 23: LoadFlow(segment.AddFlow()); break;
						case 24: LoadList(segment.AddList()); break;
						case 25: LoadTree(segment.AddTree()); break;
						case 26: LoadSite(segment.AddSite()); break;
						case 27: LoadCanvas(segment.AddCanvas()); break;
						case 28: LoadRotator(segment.AddRotator()); break;
						case 29: LoadContainer(segment.AddContainer(GetAttribute("Name"))); break;
						// The condition's container is looked up by name in _containers; Fit
						// defaults to false.
						case 30: LoadCondition(segment.AddCondition(_containers[GetAttribute("Container")], GetAttribute("Fit", false))); break;
						case 31: LoadStretcher(segment.AddStretcher()); break;
						case 32: segment.AddDummy(); break;
						case 33: segment.AddPageBreak(); break;
						case 34: LoadTOC(segment.AddTOC()); break;
						case 35: LoadIndex(segment.AddIndex()); break;
					}
				}
			}
			// Applied after the loop so that decoration child elements, which can appear anywhere
			// among the content, are included. Each part is set only if it was given.
			ContentAlignment alignment = GetContentAlignment("Alignment", properties);
			if (alignment != null) segment.Alignment = alignment;
			Borders borders = GetBorders("Borders", properties);
			Spacings spacings = GetSpacings("Spacings", properties);
			Paddings paddings = GetPaddings("Paddings", properties);
			Background background = GetBackground("Background", properties);
			if (borders != null) segment.Borders = borders;
			if (spacings != null) segment.Spacings = spacings;
			if (paddings != null) segment.Paddings = paddings;
			if (background != null) segment.Background = background;
		}

		// The alignment, borders, spacings, paddings and background attributes of the current element.
		private PropertyCollection LoadFrame()
		{
			// A fresh collection is built for each element. Within each part the compact attribute
			// is stored before the dotted ones, so the dotted attributes win. The caller's child
			// loop keeps adding to this collection.
			PropertyCollection properties = new PropertyCollection();
			LoadAlignment("Alignment", properties, Converter.Split(GetAttribute("Alignment")));
			LoadAlignment("Alignment", "Alignment", properties);
			LoadBorders("Borders", properties, Converter.Split(GetAttribute("Borders")));
			LoadBorders("Borders", "Borders", properties);
			LoadSpacings("Spacings", properties, Converter.Split(GetAttribute("Spacings")));
			LoadSpacings("Spacings", "Spacings", properties);
			LoadPaddings("Paddings", properties, Converter.Split(GetAttribute("Paddings")));
			LoadPaddings("Paddings", "Paddings", properties);
			LoadBackground("Background", properties, Converter.Split(GetAttribute("Background")));
			LoadBackground("Background", "Background", properties);
			return properties;
		}

		// The segment's header, as LoadSegmentFooter reads the footer.
		private void LoadSegmentHeader(Segment.IHeader header)
		{
			// A missing Layout attribute sets Vertical, while the missing Repeat and Height
			// attributes keep the header's current values.
			header.Layout = GetAttribute("Layout", Layout.Vertical);
			header.Repeat = GetAttribute("Repeat", header.Repeat);
			header.Height = LoadHeight(header.Height);
			PropertyCollection properties = LoadFrame();
			// The header's content is added through IGroup, so the header object must implement
			// that interface; otherwise the cast throws before any child is read.
			IGroup group = (IGroup)header;
			if (!_reader.IsEmptyElement)
			{
				while (Next())
				{
					if (!_segmentHeaderSymbols.ContainsKey(_reader.Name)) continue;
					short symbol = _segmentHeaderSymbols[_reader.Name];
					if (_reader.NodeType == XmlNodeType.EndElement)
					{
						// As in LoadSegment, code 1 marks the header element, and its end tag ends
						// the loop. Codes 2 to 6 collect decoration, and 7 to 26 add content.
						if (symbol == 1) break;
						continue;
					}
					switch (symbol)
					{
						case 2: LoadAlignment("Alignment", "", properties); break;
						case 3: LoadBorders("Borders", "", properties); break;
						case 4: LoadSpacings("Spacings", "", properties); break;
						case 5: LoadPaddings("Paddings", "", properties); break;
						case 6: LoadBackground("Background", "", properties); break;
						case 7: LoadQuickText(group.AddQuickText(GetAttribute("Content"))); break;
						case 8: LoadQuickImage(group.AddQuickImage(GetImage())); break;
						case 9: LoadQuickList(group.AddQuickList()); break;
						case 10: LoadQuickTable(group.AddQuickTable()); break;
						case 11: LoadText(group.AddText()); break;
						case 12: LoadImage(group.AddImage(GetImage())); break;
						case 13: LoadMetafile(group.AddMetafile(GetMetafile(GetAttribute("Source")))); break;
						case 14: LoadRule(group.AddRule()); break;
						case 15: LoadGap(group.AddGap()); break;
						case 16: LoadGroup(group.AddGroup()); break;
						case 17: LoadBand(group.AddBand()); break;
						case 18: LoadTable(group.AddTable()); break;
						case 19: LoadGrid(group.AddGrid()); break;
						case 20: LoadFlow(group.AddFlow()); break;
						case 21: LoadList(group.AddList()); break;
						case 22: LoadTree(group.AddTree()); break;
						case 23: LoadSite(group.AddSite()); break;
						case 24: LoadCanvas(group.AddCanvas()); break;
						case 25: LoadRotator(group.AddRotator()); break;
						case 26: LoadContainer(group.AddContainer(GetAttribute("Name"))); break;
					}
				}
			}
			// Decoration is applied after all children are read, and only for parts that were
			// given.
			ContentAlignment alignment = GetContentAlignment("Alignment", properties);
			if (alignment != null) header.Alignment = alignment;
			Borders borders = GetBorders("Borders", properties);
			Spacings spacings = GetSpacings("Spacings", properties);
			Paddings paddings = GetPaddings("Paddings", properties);
			Background background = GetBackground("Background", properties);
			if (borders != null) header.Borders = borders;
			if (spacings != null) header.Spacings = spacings;
			if (paddings != null) header.Paddings = paddings;
			if (background != null) header.Background = background;
		}
	}
}
