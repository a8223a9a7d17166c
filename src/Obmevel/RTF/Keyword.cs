/*
 * Pairs a byte symbol with a Target, both protected so subclasses reach the fields directly, and
 * both publicly settable.
 */
using System;

namespace Obmevel.RTF {
	public class Keyword {
		[CLSCompliant(false)]
		protected byte _symbol;

		[CLSCompliant(false)]
		protected Target _target;

		public Keyword(byte symbol, Target target) {
			this._symbol = symbol;
            this._target = target;
		}

		public byte Symbol {
			get { return _symbol; }
			set { _symbol = value; }
		}

		public Target Target {
			get { return _target; }
			set { _target = value; }
		}
	}
}
