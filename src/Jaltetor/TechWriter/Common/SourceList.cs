using System.Collections.Generic;
using System.ComponentModel;

namespace Jaltetor.TechWriter.Common
{
    /// <summary>
    /// Offers the names of the project's sources as the values of a content's source property
    /// (the drop-down of a property grid).
    /// </summary>
    public class SourceList : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Only the listed names can be chosen; typed values are not accepted.
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            List<string> names = new List<string>();
            // Without a Content instance that has settings, the list is empty.
            Content content = context == null ? null : context.Instance as Content;
            if (content != null && content.Settings != null)
            {
                foreach (Source source in content.Settings.Sources)
                {
                    names.Add(source.Name);
                }
            }
            return new StandardValuesCollection(names);
        }
    }
}
