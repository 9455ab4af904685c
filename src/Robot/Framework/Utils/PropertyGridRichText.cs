/*
 * A property grid editor that opens a multi-line text box in a drop-down for string and list
 * values. The current value is written into the box as text, and DropDownControl blocks until the
 * drop-down closes. The edited text is then parsed back into the same kind of value by the
 * matching Util converter. Other types, a missing editor service or an exception leave the
 * original value in place.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;

namespace Robot.Framework.Utils
{
    public class PropertyGridRichText : System.Drawing.Design.UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {                    
            try {
                IWindowsFormsEditorService svc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (svc != null)
                {
                    using TextBox txt = new TextBox();
                    // Multiline with AcceptsReturn lets Enter add a new line. With WordWrap off,
                    // each item stays on its own visual line.
                    txt.Multiline = true;  //多行
                    txt.WordWrap = false;   //自动换行
                    txt.AcceptsReturn = true; //接受回车
                    txt.ScrollBars = ScrollBars.Both; //滚动条
                    txt.Height = 200; //默认高度200
                    // Type checks run in order and the first match wins. A null value matches none
                    // and is returned unchanged.
                    if (value is string)
                    {
                        txt.Text = value.ToString();
                        svc.DropDownControl(txt);
                        return txt.Text;
                    }
                    else if (value is List<uint>)
                    {
                        List<uint> v = value as List<uint>;
                        // Numeric lists are shown one item per line: [1,2,3] becomes
                        // "1\r\n2\r\n3".
                        if (v != null) txt.Text = string.Join("\r\n", v);
                        svc.DropDownControl(txt);
                        return Util.ToUintList(txt.Text);
                    }
                    else if (value is List<int>)
                    {
                        List<int> v = value as List<int>;
                        if (v != null) txt.Text = string.Join("\r\n", v);
                        svc.DropDownControl(txt);
                        return Util.ToIntList(txt.Text);
                    }
                    else if (value is List<long>)
                    {
                        List<long> v = value as List<long>;
                        if (v != null) txt.Text = string.Join("\r\n", v);
                        svc.DropDownControl(txt);
                        return Util.ToLongList(txt.Text);
                    }
                    else if (value is List<double>)
                    {
                        List<double> v = value as List<double>;
                        if (v != null) txt.Text = string.Join("\r\n", v);
                        svc.DropDownControl(txt);
                        return Util.ToDoubleList(txt.Text);
                    }
                    else if (value is List<string>)
                    {
                        List<string> v = value as List<string>;
                        // Strings are separated by a blank line rather than a single line break.
                        if (v != null) txt.Text = string.Join("\r\n\r\n", v);
                        svc.DropDownControl(txt);
                        return Util.ToStringList(txt.Text);
                    }
                    else if (value is List<int[]>)
                    {
                        List<int[]> v = value as List<int[]>;
                        if (v != null)
                        {
                            StringBuilder sb = new StringBuilder();
                            // Each array becomes one line with values joined by "-", the same text
                            // form ListIntArrayConverter produces: [[1,2],[3]] gives "1-2\r\n3"
                            // after Trim.
                            v.ForEach(t => sb.AppendFormat("{0}\r\n", string.Join("-", t)));
                            txt.Text = sb.ToString().Trim();
                        }                        
                        svc.DropDownControl(txt);
                        return Util.ToIntArrList(txt.Text);
                    }
                    else if (value is List<string[]>)
                    {
                        List<string[]> v = value as List<string[]>;
                        if (v != null)
                        {
                            StringBuilder sb = new StringBuilder();
                            // Each array becomes a block with one item per line, and blocks are
                            // separated by a blank line: [["a","b"],["c"]] gives "a\r\nb\r\n\r\nc"
                            // after Trim.
                            v.ForEach(t => sb.AppendFormat("{0}\r\n\r\n", string.Join("\r\n", t)));
                            txt.Text = sb.ToString().Trim();
                        }                        
                        svc.DropDownControl(txt);
                        return Util.ToStringArrList(txt.Text);
                    }
                }
            }
            catch(Exception ex)
            {
                // The error goes only to the console, and the edit is dropped in favour of the
                // original value.
                Console.WriteLine("PropertyGridRichText Error : " + ex.Message);
                return value;
            }

            // Reached when no editor service is available or the value matches none of the
            // branches.
            return value;                       
        }        
    }
}
