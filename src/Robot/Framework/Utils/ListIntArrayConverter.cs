/*
 * Converts between List<int[]> and text that holds one array per line, with values joined by "-".
 * Parsing is delegated to Util.ToIntArrList, while formatting is done here.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System;
using System.Text;

namespace Robot.Framework.Utils
{
    public class ListIntArrayConverter : TypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            string data = value as string;
            return Util.ToIntArrList(data);
        }
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            List<int[]> v = value as List<int[]>;
            StringBuilder sb = new StringBuilder();
            // [[1,2,3],[4]] becomes "1-2-3" and "4" on separate lines, and Trim drops the final
            // line break. A value that is not a List<int[]> yields an empty string.
            if (v != null) v.ForEach(t => sb.AppendLine(string.Join("-", t)));
            return sb.ToString().Trim();
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Every type is accepted, but ConvertTo ignores destinationType and always returns a
            // string.
            return true;
        }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return true;
        } 
    }  
}
