/*
 * Structs with no fields, used only to group int constants for native COM hosting: double-click
 * behaviours and HRESULT codes. The failure codes are negative because failure HRESULTs set the
 * high bit.
 */
namespace Jaltetor.TechWriter.XmlEditor
{
    internal struct DOCHOSTUIDBLCLICK
    {
        public const int DEFAULT = 0;
        public const int SHOWPROPERTIES = 1;
        public const int SHOWCODE = 2;
    }

    internal struct HRESULT
    {
        public const int S_OK = 0;
        public const int S_FALSE = 1;
        public const int E_NOTIMPL = -2147467263;
        public const int E_INVALIDARG = -2147024809;
        public const int E_NOINTERFACE = -2147467262;
        public const int E_FAIL = -2147467259;
        public const int E_UNEXPECTED = -2147418113;
    }
}
