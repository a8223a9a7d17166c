/*
 * Holds a set of grid style settings and pushes them onto a grid in one call, alongside two plain
 * list types and a span tracker used during layout. Apply hands each column and row to its
 * sub-pattern, does the same for the header, footer and divider, and assigns the four style
 * objects straight onto the grid. SpanManager keeps one Entry per slot, each with a skip counter;
 * Mark takes a snapshot, Rollback restores it and Next counts the skips down.
 */
using System;

namespace Obmevel.Report.Grid
{
    public partial class Pattern
    {
        private Borders _borders;
        private Spacings _spacings;
        private Paddings _paddings;
        private Background _background;

        /// <summary>
        /// Every field is filled here, so the getters never return null and Apply can use each
        /// sub-pattern without checks.
        /// </summary>
        public Pattern()
        {
            _column     = new ColumnPattern();
            _header     = new HeaderPattern();
            _footer     = new FooterPattern();
            _divider    = new DividerPattern();
            _borders    = new Borders();
            _spacings   = new Spacings();
            _paddings   = new Paddings();
            _background = new Background();
            _row        = new RowPattern();
        }

        public ColumnPattern Column
        {
            get { return _column; }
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
                // Refusing null keeps the constructor's guarantee, so Apply never assigns a null
                // Borders to a grid; the other three setters follow the same rule.
                if (value == null) 
                    throw new ArgumentNullException();
                _borders = value;
            }
        }

        public Spacings Spacings
        {
            get { return _spacings; }
            set
            {
                if (value == null) 
                    throw new ArgumentNullException();
                _spacings = value;
            }
        }

        public Paddings Paddings
        {
            get { return _paddings; }
            set
            {
                if (value == null) 
                    throw new ArgumentNullException();
                _paddings = value;
            }
        }

        public Background Background
        {
            get { return _background; }
            set
            {
                if (value == null) 
                    throw new ArgumentNullException();
                _background = value;
            }
        }

        public RowPattern Row
        {
            get { return _row; }
        }

        /// <summary>
        /// Columns are done before the header, footer and divider, then the style objects are
        /// assigned, and rows come last.
        /// </summary>
        public void Apply(IGrid grid)
        {
            if (grid == null) 
                throw new ArgumentNullException("grid");

            // The cast means Apply accepts only an IGrid that is really a Grid; any other
            // implementation throws InvalidCastException here.
            foreach (Column column in ((Grid)grid).Columns) 
                _column.Apply(column);
            _header.Apply(grid.Header);
            _footer.Apply(grid.Footer);
            _divider.Apply(grid.Divider);
            grid.Borders    = _borders;
            grid.Spacings   = _spacings;
            grid.Paddings   = _paddings;
            grid.Background = _background;
            foreach (Row row in ((Grid)grid).Rows)
                _row.Apply(row);
        }
    }

    internal class PatternCollection : System.Collections.Generic.List<Pattern>
    {
    }


    internal class RowCollection : System.Collections.Generic.List<Row>
    {
    }

    internal partial class SpanManager
    {
        private bool                   _breakAhead;
        private bool                   _freshBreak;

        /// <summary>
        /// Every buffer slot gets its own fresh Entry, while the marker array has the same length
        /// but holds nulls until Mark fills it.
        /// </summary>
        public SpanManager(int capacity)
        {
            _buffer = new Entry[capacity];
            for(int i = 0; i < capacity; i++)
                _buffer[i] = new Entry();
            _marker = new Entry[capacity];
            _breakAhead = false;
            _freshBreak = false;
        }

        public Entry this[int index] 
        {
            get { return _buffer[index]; }
            set { _buffer[index] = value; }
        }

        /// <summary>
        /// Each snapshot slot is a new Entry built from the live one's skip counter, cell and area,
        /// so later calls to Next do not change the saved counters.
        /// </summary>
        public void Mark()
        {
            int index = 0;
            foreach(Entry item in _buffer) 
            {
                _marker[index] = new Entry(item.SkipCounter, item.Cell, item.Area);
                index++;
            }
        }

        /// <summary>
        /// Walks the snapshot in slot order and puts each saved entry back into the same slot of
        /// the buffer.
        /// </summary>
        public void Rollback()
        {
            int index = 0;
            foreach(Entry item in _marker) 
            {
                _buffer[index] = item;
                index++;
            }
        }

        public bool BreakAhead
        {
            get { return _breakAhead; }
            set { _breakAhead = value; }
        }

        public bool FreshBreak
        {
            get { return _freshBreak; }
            set { _freshBreak = value; }
        }

        /// <summary>
        /// Only positive counters are lowered, so a counter stops at zero; a slot marked 2 reaches
        /// 0 after two calls and stays there.
        /// </summary>
        public void Next()
        {
            foreach(Entry item in _buffer) 
            {
                if (item.SkipCounter > 0) item.SkipCounter--;
            }
        }
    }
}
