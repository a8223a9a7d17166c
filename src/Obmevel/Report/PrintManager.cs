/*
 * Sends a report's pages to a System.Drawing printer. Print stores the pages, resets the shared
 * _index and applies the settings once to the document defaults. PrintDocument then raises
 * QueryPageSettings and PrintPage for each page. Both read _index, and PrintPage advances it only
 * after drawing, so the settings query always sees the page about to print. Paper is chosen from
 * the report preferences: Auto fits the paper to the page, Default keeps the printer's paper, and
 * named sizes map to a PaperKind. Margins are zeroed, and each page is either scaled to the
 * printable area or shifted by the hard margins.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;

using Obmevel.Graphics;
using Obmevel.Report.Preferences.Printing;
using Obmevel.Report.Projection;
using Obmevel.Report.Projection.Image;

using PaperSize = System.Drawing.Printing.PaperSize;


namespace Obmevel.Report
{
	internal class PrintManager
	{
		private Report _report;
		private PrintDocument _pd;
		private PrinterSettings.PaperSizeCollection _paperSizes;
		private PageCollection _pages;
		private int _index;


		public PrintManager(Report report, string printerName)
		{
			_report = report;
			_pd = new PrintDocument();
			// Both handlers must be attached before Print runs, since they drive every page.
			_pd.QueryPageSettings += new QueryPageSettingsEventHandler(QueryPageSettings);
			_pd.PrintPage += new PrintPageEventHandler(PrintPage);
			if (printerName != null) { _pd.PrinterSettings.PrinterName = printerName; }
			_paperSizes = _pd.PrinterSettings.PaperSizes;
		}


		public void Print(PageCollection pages)
		{
			_pages = pages;
			_index = 0;
			// The first page's settings also as the document's: Mono sizes the whole job by them
			QueryPageSettings(_pd, new QueryPageSettingsEventArgs(_pd.DefaultPageSettings));
			_pd.Print();
		}

		/// <summary>
		/// Maps the preference to a PaperKind and returns the first paper of that kind the printer
		/// offers. Returns null when the preference has no mapping or the printer lacks that paper.
		/// </summary>
		private PaperSize GetPaperSize()
		{
			Preferences.Printing.PaperSize paperSize = _report.Preferences.Printing.PaperSize;
			PaperKind kind;
			switch (paperSize)
			{
				case Preferences.Printing.PaperSize.Letter:
					kind = PaperKind.Letter;
					break;
				case Preferences.Printing.PaperSize.Legal:
					kind = PaperKind.Legal;
					break;
				case Preferences.Printing.PaperSize.Tabloid:
					kind = PaperKind.Tabloid;
					break;
				case Preferences.Printing.PaperSize.Ledger:
					kind = PaperKind.Ledger;
					break;
				case Preferences.Printing.PaperSize.Statement:
					kind = PaperKind.Statement;
					break;
				case Preferences.Printing.PaperSize.Executive:
					kind = PaperKind.Executive;
					break;
				case Preferences.Printing.PaperSize.Folio:
					kind = PaperKind.Folio;
					break;
				case Preferences.Printing.PaperSize.Quarto:
					kind = PaperKind.Quarto;
					break;
				case Preferences.Printing.PaperSize.A5:
					kind = PaperKind.A5;
					break;
				case Preferences.Printing.PaperSize.A4:
					kind = PaperKind.A4;
					break;
				case Preferences.Printing.PaperSize.A3:
					kind = PaperKind.A3;
					break;
				default:
					return null;
			}
			foreach (PaperSize ps in _paperSizes)
			{
				if(kind == ps.Kind) { return ps; }
			}
			return null;
		}
		/// <summary>
		/// Finds the best-fitting paper. An exact match returns at once. Otherwise only paper at
		/// least as large in both sides qualifies, and the one with the smallest straight-line
		/// excess wins. A 826.4 by 1169.4 request skips 850 by 1100 paper, whose height is short,
		/// and takes 827 by 1169 at distance about 0.7. The result is null if nothing is large
		/// enough.
		/// </summary>
		private PaperSize GetPaperSize(float width, float height)
		{
			PaperSize paperSizeFinded = null;
			double distanceMin = double.MaxValue;
			foreach (PaperSize ps in _paperSizes)
			{
				float dw = ps.Width - width;
				float dh = ps.Height - height;
				if (dw == 0F && dh == 0F) { return ps; }
				if (dw >= 0F && dh >= 0F)
				{
					double distance = Math.Sqrt(dw * dw + dh * dh);
					if (distanceMin > distance)
					{
						distanceMin = distance;
						paperSizeFinded = ps;
					}
				}
			}
			return paperSizeFinded;
		}
		private void QueryPageSettings(object sender, QueryPageSettingsEventArgs ev)
		{
			PaperSize paperSize = null;
			float w = 0F;
			float h = 0F;
			switch (_report.Preferences.Printing.PaperSize)
			{
				case Preferences.Printing.PaperSize.Auto:
					Page page = _pages[_index];
					// Page sides are in points and paper sizes in hundredths of an inch, hence
					// ×100/72. A 595 by 842 page becomes about 826 by 1169.
					w = page.Width * 100F / 72F;
					h = page.Height * 100F / 72F;
					// The shorter side is passed as the width, so a wide page is matched against
					// paper listed upright. w and h themselves keep the page's own orientation for
					// the Auto orientation check below.
					if (w < h) { paperSize = GetPaperSize(w, h); }
					else { paperSize = GetPaperSize(h, w); }
					break;
				case Preferences.Printing.PaperSize.Default:
					break;
				default:
					paperSize = GetPaperSize();
					if(paperSize != null)
					{
						w = paperSize.Width;
						h = paperSize.Height;
					}
					break;
			}
			// Orientation is set only when a paper was picked. With Default paper, or when no
			// match is found, the printer's orientation stays.
			if (paperSize != null)
			{
				ev.PageSettings.PaperSize = paperSize;
				switch (_report.Preferences.Printing.PaperOrientation)
				{
					case PaperOrientation.Default:
						break;
					case PaperOrientation.Auto:
						if (w > h) { ev.PageSettings.Landscape = true; }
						else { ev.PageSettings.Landscape = false; }
						break;
					case PaperOrientation.Portrait:
						ev.PageSettings.Landscape = false;
						break;
					case PaperOrientation.Landscape:
						ev.PageSettings.Landscape = true;
						break;
				}
			}
			// Margins are zeroed for every page, whatever paper was chosen.
			ev.PageSettings.Margins.Left = 0;
			ev.PageSettings.Margins.Right = 0;
			ev.PageSettings.Margins.Top = 0;
			ev.PageSettings.Margins.Bottom = 0;
		}
		private void PrintPage(object sender, PrintPageEventArgs ev)
		{
			Page page = _pages[_index];
			Graphics.Graphics g = new Graphics.Graphics(ev.Graphics);
			if (_report.Preferences.Printing.FitToMargins)
			{
				// PrintableArea is in hundredths of an inch. Each scale maps page points onto it
				// separately per axis. A 576-point-wide area, 800 hundredths, over a 595-point
				// page gives scaleX ≈ 0.968.
				RectangleF area = ev.PageSettings.PrintableArea;
				if (area.IsEmpty) // Mono reports no printable area: the whole paper
					area = new RectangleF(0, 0, ev.PageSettings.PaperSize.Width, ev.PageSettings.PaperSize.Height);
				// In landscape the page's width is paired with the area's height, and its height
				// with the area's width.
				if(ev.PageSettings.Landscape)
				{
					float scaleX = area.Height * 72F / 100F / page.Width;
					float scaleY = area.Width * 72F / 100F / page.Height;
					g.Scale(scaleX, scaleY);
				}
				else
				{
					float scaleX = area.Width * 72F / 100F / page.Width;
					float scaleY = area.Height * 72F / 100F / page.Height;
					g.Scale(scaleX, scaleY);
				}
			}
			else
			{
				// Without fitting, the drawing is moved up and left by the hard margins in points,
				// so page point 0,0 falls on the paper's physical corner rather than the printable
				// corner.
				float x = -ev.PageSettings.HardMarginX * 72F / 100F;
				float y = -ev.PageSettings.HardMarginY * 72F / 100F;
				g.Translate(x, y);
			}
			page.Draw(g);
			_index++;
			// Keeps PrintDocument asking for pages until every page in the collection has been
			// drawn.
			if (_index < _pages.Count) { ev.HasMorePages = true; }
			else { ev.HasMorePages = false; }
		}
	}
}
