/*
 * Describes a span of chars from Start to End and tests whether a char falls within it, either
 * including both ends or excluding them. The default range has '\0' at both ends.
 */
namespace Obmevel.Utils
{
    public class CharRange
    {
        char _start, _end;
        public CharRange()
            : this('\0', '\0')
        {
        }
        public CharRange(char start, char end)
        {
            _start = start;
            _end = end;
        }
        public char Start
        {
            get
            {
                return _start;
            }
            set
            {
                _start = value;
            }
        }
        public char End
        {
            get
            {
                return _end;
            }
            set
            {
                _end = value;
            }
        }
        public bool Contains(char ch)
        {
            return Contains(ch, true);
        }
        /// <summary>
        /// When strong is true both ends are included; otherwise both are excluded. For 'a' to 'z',
        /// 'a' passes only when strong is true, 'm' passes either way, and a range with Start above
        /// End contains nothing.
        /// </summary>
        public bool Contains(char ch, bool strong)
        {
            if (strong)
            {
                if (ch >= _start && ch <= _end)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (ch > _start && ch < _end)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
