/*
 * Holds a reusable set of list settings, namely bullets, start number, interval, borders,
 * spacings, paddings and background, and assigns them to a list through Apply. The defaults match
 * a new list: black circle bullets with a 15 indent, numbering from 1 and an interval of 5. The
 * constructor fills every reference-valued field and each setter rejects null, so none of them is
 * ever null when Apply runs.
 */
using System;

namespace Obmevel.Report.List
{
    public class Pattern
    {
        #region Private fields

        // Параметры плавающего объекта
        private Bullets _bullets;           // маркеры нумерованного пункта списка
        private int _startNumber;           // номер начального пункта списка
        private float _interval;            // интервал между пунктами списка

        // Оформление элемента
        private Borders _borders;
        private Spacings _spacings;
        private Paddings _paddings;
        private Background _background;

        #endregion

        #region Construction

        public Pattern()
        {
            _bullets = new Bullets();
            _startNumber = 1;
            _interval = 5f;

            _borders = new Borders();
            _spacings = new Spacings();
            _paddings = new Paddings();
            _background = new Background();
        }

        #endregion

        #region Properties

        public Bullets Bullets
        {
            get { return _bullets; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException();
                _bullets = value;
            }
        }

        public int StartNumber
        {
            get { return _startNumber; }
            set { _startNumber = value; }
        }

        public float Interval
        {
            get { return _interval; }
            set { _interval = value; }
        }

        public Borders Borders
        {
            get { return _borders; }
            set
            {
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

        #endregion

        #region Public methods

        /// <summary>
        /// Assigns every stored setting through the IList setters, overwriting what the list had;
        /// it does not record itself on the list, which List.ApplyPattern does separately. A null
        /// list throws before anything is assigned.
        /// </summary>
        public void Apply(IList list)
        {
            if (list == null)
                throw new ArgumentNullException("list");

            list.Bullets = _bullets;
            list.StartNumber = _startNumber;
            list.Interval = _interval;

            list.Borders = _borders;
            list.Spacings = _spacings;
            list.Paddings = _paddings;
            list.Background = _background;
        }

        #endregion
    }
}
