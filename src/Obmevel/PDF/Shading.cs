/*
 * Abstract base for shading objects, holding only an anti-alias flag for subclasses.
 */
using System;

using Obmevel.Graphics;
using Obmevel.PDF.Atoms;

namespace Obmevel.PDF {
    internal abstract class Shading : Obmevel.PDF.Object {
        protected bool _antiAlias;

        public bool AntiAlias { get { return _antiAlias; } set { _antiAlias = value; } }
    }
}
