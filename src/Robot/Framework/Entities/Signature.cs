/*
 * Parses a personal signature from a ByteBuffer in one of two layouts and formats it for display.
 * Read expects a timestamp, then a token of records, each a skipped byte, a length byte and that
 * many UTF-8 bytes, concatenated into Sig. Read41 expects the timestamp, one length byte and the
 * text. Both log and swallow parse errors, so ModifiedTime may be set while Sig is not.
 */
using System;
using System.Linq;
using System.Text;
using Robot.Framework.Utils;

namespace Robot.Framework.Entities
{
    public class Signature
    {
        public string Sig { get; set; }

        public DateTime ModifiedTime { get; set; }

        internal void Read(ByteBuffer buf)
        {
            try
            {
                ModifiedTime = buf.ReadDateTime();
                var sb = new StringBuilder();
                if (buf.Remaining >= 2)
                {
                    var records = new ByteBuffer(buf.ReadToken());
                    while (records.HasRemaining)
                    {
                        records.ReadByte();
                        var n = records.ReadByte();
                        sb.Append(Encoding.UTF8.GetString(records.ReadBytes(n)));
                    }
                }
                Sig = sb.ToString();
            }
            catch (Exception e)
            {
                QQLog.Error(e, "签名解析失败{0}", buf);
            }
        }

        internal void Read41(ByteBuffer buf)
        {
            try
            {
                ModifiedTime = buf.ReadDateTime();
                if (buf.Remaining >= 2)
                {
                    var n = buf.ReadByte();
                    Sig = Encoding.UTF8.GetString(buf.ReadBytes(n));
                }
            }
            catch (Exception e)
            {
                QQLog.Error(e, "签名解析失败{0}", buf);
            }
        }

        public override string ToString()
        {
            // MinValue means no timestamp was ever read, so an unparsed signature prints as empty
            // text.
            if (ModifiedTime == DateTime.MinValue) return "";
            return string.Format("{0} {1}", ModifiedTime, Sig);
        }
    }
}
