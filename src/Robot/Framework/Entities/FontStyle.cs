/*
 * Holds a message font (name, size, color, style flags and a random-color switch) and moves it
 * between a RobotConfig, a delimited string, and binary buffers. ToString produces the string that
 * the string constructor parses back. Write and Read share one byte layout, and ReadWeb reads a
 * different, packed layout. Each buffer method logs and swallows exceptions, so a failure can
 * leave the object or buffer partly updated instead of throwing.
 */
using Robot.Framework.Utils;
using System;
using System.Drawing;
using System.Text;

namespace Robot.Framework.Entities
{
    public class FontStyle
    {
        /// <summary>
        /// 每次用新颜色
        /// </summary>
        public bool RandColor { get; set; }
        /// <summary>
        /// 字体名称
        /// </summary>
        public string FontName { get; set; }
        /// <summary>
        /// 字体大小
        /// </summary>
        public byte FontSize { get; set; }
        /// <summary>
        /// 字体颜色
        /// </summary>
        public Color Color { get; set; }
        /// <summary>
        /// 字体样式
        /// </summary>
        public FontFlag FontFlag { get; set; }

        public FontStyle()
        {
        }

        public FontStyle(RobotConfig config) : this()
        {
            this.FontName = config.FontName;
            this.FontSize = config.FontSize;
            // FromHtml accepts a "#RRGGBB" string such as "#FF0000" or a known color name.
            this.Color = ColorTranslator.FromHtml(config.HexColor);
            this.FontFlag = (FontFlag)config.FontFlag;
            this.RandColor = config.RandColor;
        }

        public FontStyle(string value) : this()
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                // Splits on '|', ',' or the full-width comma and drops empty pieces, so at least
                // five pieces are needed. E.g. "Arial|10|FF0000|1|False" gives name Arial, size
                // 10, color #FF0000 (with '#' added), flag 1 and RandColor false.
                string[] vs = value.Split("|,，".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                this.FontName = vs[0];
                this.FontSize = byte.Parse(vs[1]);
                this.Color = ColorTranslator.FromHtml(vs[2].StartsWith("#") ? vs[2] : "#" + vs[2]);
                this.FontFlag = (FontFlag)Enum.Parse(typeof(FontFlag), vs[3]);
                this.RandColor = bool.Parse(vs[4]);
            }
        }

        public override string ToString()
        {
            // The color as #RRGGBB and the flag as its number, so the string constructor reads both
            // back: a color name would get a '#', and combined flags' text holds a comma.
            return string.Format("{0}|{1}|{2}|{3:D}|{4}", this.FontName, this.FontSize, ColorTranslator.ToHtml(Color.FromArgb(this.Color.ToArgb())), this.FontFlag, this.RandColor);
        }
        internal void Write(ByteBuffer buf)
        {
            try
            {
                buf.Write((byte)0);
                if (RandColor)
                {
                    // With RandColor on, each Write replaces the stored Color, so a later ToString
                    // or Write sees the new color.
                    this.Color = Util.GetRandomColor();
                }
                // Color bytes are written in blue, green, red order, and Read expects the same
                // order.
                buf.Write(Color.B);
                buf.Write(Color.G);
                buf.Write(Color.R);
                buf.Write(FontSize);
                buf.Write((byte)FontFlag);
                buf.Write(new byte[] { 0x86, 0x02, 0x00 });
                byte[] names = Encoding.UTF8.GetBytes(FontName);
                // A single length byte, counting UTF-8 bytes rather than characters, comes before
                // the name.
                buf.Write((byte)names.Length);
                buf.Write(names);
                buf.Write(new byte[2]);
            }
            catch (Exception ex)
            {
                QQLog.Error("构造样式数据包错误", ex);
            }
        }
        internal FontStyle Read(ByteBuffer buf)
        {
            try
            {
                buf.ReadByte();
                byte b = buf.ReadByte(), g = buf.ReadByte(), r = buf.ReadByte();
                Color = Color.FromArgb(r, g, b);
                FontSize = buf.ReadByte();
                FontFlag = (FontFlag)buf.ReadByte();
                buf.ReadBytes(3);
                byte length = buf.ReadByte();
                FontName = buf.ReadUTF8String(length);
                buf.ReadToken();
            }
            catch (Exception ex)
            {
                QQLog.Error(string.Format("解析样式数据包错误：{0}", buf.ToArray().ToHex(Environment.NewLine)), ex);
            }
            return this;
        }
        internal FontStyle ReadWeb(ByteBuffer buf)
        {
            try
            {
                buf.ReadBytes(2);
                byte param = buf.ReadByte();
                // One byte packs style and size: the top three bits are the flag and the low four
                // bits are the size. E.g. 0x2A gives flag 1 and size 10.
                FontFlag = (FontFlag)(param >> 5);
                FontSize = (byte)(param & 15);
                byte b = buf.ReadByte();
                byte g = buf.ReadByte();
                byte r = buf.ReadByte();
                Color = Color.FromArgb(r, g, b);
                buf.ReadByte();
                buf.ReadBytes(2);
                // The font name takes every remaining byte except the last, which is read and
                // discarded afterwards.
                FontName = buf.ReadGB2312String(buf.Length - buf.Position - 1);
                buf.ReadByte();
            }
            catch (Exception ex)
            {
                QQLog.Error("解析web客户的字体样式错误", ex);
            }
            return this;
        }
    }
}
