/*
 * Stores an unsigned AdvanceWidth and a signed Lsb as plain read-write values with no checks;
 * MetricCollection keeps them in order as a list.
 */
namespace Obmevel.TTF
{
    class Metric
    {
        private ushort _advanceWidth;
        private short _lsb;
        public ushort AdvanceWidth
        {
            get
            {
                return _advanceWidth;
            }
            set
            {
                _advanceWidth = value;
            }
        }
        public short Lsb
        {
            get
            {
                return _lsb;
            }
            set
            {
                _lsb = value;
            }
        }
    }
}
