/*
 * Pairs a name with a numeric id and joins them into an identifier through FullName, while
 * ContentSymbol also keeps the child symbols passed in its params argument.
 */
using Obmevel.Report.Grid;
using Obmevel.Report.Text;
using Obmevel.Report.Table;
using Obmevel.Report.Tree;
using Obmevel.Report.Projection;
using Obmevel.Report.IO;

namespace Obmevel.Report.IO.VB
{
  partial class Writer : Visitor
  {
    partial class Symbol
    {
      public Symbol(string name, int id)
      {
        _name = name;
        _id = id;
      }
      public string Name
      {
        get { return _name; }
      }
      public int Id
      {
        get { return _id; }
        set { _id = value; }
      }
      public string FullName()
      {
        // Id -1 returns the bare name; any other id, including other negatives, is appended in
        // decimal, so "cell" with 0 gives "cell0".
        if (_id == -1) return _name;
        return _name + _id.ToString();
      }
    }
    partial class ContentSymbol : Symbol
    {
      public ContentSymbol(string name, int id, params Symbol[] content)
        : base(name, id)
      {
        _content = content;
      }

      public Symbol[] Content
      {
        get { return _content; }
      }
    }
  }
}
