/*
 * Holds a reusable table style: cell defaults for header, footer, divider and body rows, plus the
 * table's borders, spacings, paddings and background. Apply pushes it onto a table. The section
 * patterns go to the table's header, footer and divider, the four box values are set on the table,
 * and the row pattern is applied to each row already present. Row.AddCell reads the same sections
 * for cells added later.
 */
using System.Collections.Generic;
using Obmevel.Report.Projection;

namespace Obmevel.Report.Table
{
    public partial class Pattern
    {
        Borders _borders;
        Spacings _spacings;
        Paddings _paddings;
        Background _background;

        /// <summary>
        /// Every part starts as a new default object so Apply and AddCell find each section set,
        /// and the setters below refuse null.
        /// </summary>
        public Pattern()
        {
            _header = new HeaderPattern();
            _footer = new FooterPattern();
            _divider = new DividerPattern();
            _borders = new Borders();
            _spacings = new Spacings();
            _paddings = new Paddings();
            _background = new Background();
            _row = new RowPattern();
        }

        public HeaderPattern Header
        {
            get { return _header; }
        }

        public FooterPattern Footer
        {
            get { return _footer; }
        }

        public DividerPattern Divider
        {
            get { return _divider; }
        }

        public Borders Borders
        {
            get { return _borders; }
            set
            {
                if (value == null) throw new System.ArgumentNullException();
                _borders = value;
            }
        }

        public Spacings Spacings
        {
            get { return _spacings; }
            set
            {
                if (value == null) throw new System.ArgumentNullException();
                _spacings = value;
            }
        }

        public Paddings Paddings
        {
            get { return _paddings; }
            set
            {
                if (value == null) throw new System.ArgumentNullException();
                _paddings = value;
            }
        }

        public Background Background
        {
            get { return _background; }
            set
            {
                if (value == null) throw new System.ArgumentNullException();
                _background = value;
            }
        }

        public RowPattern Row
        {
            get { return _row; }
        }

        public void Apply(ITable table)
        {
            // Throws before any part of the table is changed.
            if (table == null) throw new System.ArgumentNullException("table");

            _header.Apply(table.Header);
            _footer.Apply(table.Footer);
            _divider.Apply(table.Divider);
            table.Borders = _borders;
            table.Spacings = _spacings;
            table.Paddings = _paddings;
            table.Background = _background;
            // Casts to the concrete Table to reach its rows; any other ITable implementation makes
            // the cast throw InvalidCastException after the earlier assignments have already been
            // made.
            foreach (Row row in ((Table)table).Rows) _row.Apply(row);
        }
    }

    internal class PatternCollection : List<Pattern>
    {
    }
}
