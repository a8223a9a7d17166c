/*
 * Defines the three band parts (divider, footer and header) as groups that keep a reference to the
 * Band they were built for and report their own ElementType, so visitors can tell them apart from
 * plain groups. Each part stores one extra flag, Inner or Repeat, and only exposes it here.
 * Process walks the part in the same order as Group: the visitor's Process call comes first, then
 * each child in content order, then Exit.
 */
using System;
using System.Diagnostics;

using Obmevel.Graphics;
using Obmevel.Report.Projection;
using Obmevel.Report.QuickText;

namespace Obmevel.Report.Band {
    internal class Divider : Group, IDivider {
        private Band _band;
        /// <summary>
        /// Stored and returned by Inner; nothing in this class reads it.
        /// </summary>
        private bool _inner;

        public Divider(Report report, Band band) : base(report) {
            _band = band;
        }

        public override ElementType Type {
            get {
                return ElementType.BandDivider;
            }
        }
        public Band Band {
            get {
                return _band;
            }
        }
        public bool Inner {
            get {
                return _inner;
            }
            set {
                _inner = value;
            }
        }

        #region Overrides for Element.
        /// <summary>
        /// The visitor sees the divider before its children and gets Exit after the last one, so a
        /// visitor can track nesting by pairing Process and Exit calls.
        /// </summary>
        public override void Process(Visitor visitor) {
            visitor.Process(this);
            foreach (Element element in _content) {
                element.Process(visitor);
            }
            visitor.Exit(this);
        }
        #endregion
    }

    internal class Footer : Group, IFooter {
        private Band _band;
        /// <summary>
        /// Stored and returned by Repeat; this class does not act on it itself.
        /// </summary>
        private bool _repeat;

        public Footer(Report report, Band band) : base(report) {
            _band = band;
        }
        
        public override ElementType Type {
            get {
                return ElementType.BandFooter;
            }
        }
        public Band Band {
            get {
                return _band;
            }
        }
        public bool Repeat {
            get {
                return _repeat;
            }
            set {
                _repeat = value;
            }
        }

        #region Overrides for Element.
        /// <summary>
        /// Same enter, children in order, then Exit walk as the divider, but the visitor receives a
        /// Footer instance.
        /// </summary>
        public override void Process(Visitor visitor) {
            visitor.Process(this);
            foreach (Element element in _content) {
                element.Process(visitor);
            }
            visitor.Exit(this);
        }
        #endregion
    }

    internal class Header : Group, IHeader {
        private Band _band;
        /// <summary>
        /// Stored and returned by Repeat; this class does not act on it itself.
        /// </summary>
        private bool _repeat;

        public Header(Report report, Band band) : base(report) {
            _band = band;
        }

        public override ElementType Type {
            get {
                return ElementType.BandHeader;
            }
        }
        public Band Band {
            get {
                return _band;
            }
        }
        public bool Repeat {
            get {
                return _repeat;
            }
            set {
                _repeat = value;
            }
        }

        #region Overrides for Element.
        /// <summary>
        /// Same walk as the other parts, with the visitor receiving a Header instance.
        /// </summary>
        public override void Process(Visitor visitor) {
            visitor.Process(this);
            foreach (Element element in _content) {
                element.Process(visitor);
            }
            visitor.Exit(this);
        }
        #endregion
    }
}
