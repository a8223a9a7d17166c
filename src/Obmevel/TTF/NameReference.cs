/*
 * Carries the platform, byte length and string offset of the record that Name.Load picks for one
 * name ID. A Length of zero means no record has been picked, and that ID then yields an empty
 * name.
 */
namespace Obmevel.TTF
{
    class NameReference
    {
        private ushort _platform;
        private ushort _length;
        private ushort _offset;
        public ushort Platform
        {
            get
            {
                return _platform;
            }
            set
            {
                _platform = value;
            }
        }
        public ushort Length
        {
            get
            {
                return _length;
            }
            set
            {
                _length = value;
            }
        }
        public ushort Offset
        {
            get
            {
                return _offset;
            }
            set
            {
                _offset = value;
            }
        }
    }
}
