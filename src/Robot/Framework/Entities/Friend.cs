/*
 * Decodes binary profile, status and search-result records from a ByteBuffer into the properties
 * of a contact object. ReadDetail walks a counted list of tagged fields, while ReadInfo,
 * ReadOnlineInfo, ReadSearchResult and ReadSearchResult1 each read a fixed field layout. The
 * location fields go through ReadLocation, which turns a 12-byte code block into names from the
 * static area lookup. Each reader catches its own exceptions and logs them through QQLog, so a bad
 * record leaves the fields assigned before the failure in place and never reaches the caller.
 */
namespace Robot.Framework.Entities
{
    using Robot.Framework;
    using Robot.Framework.Utils;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Web.Script.Serialization;

    public partial class Friend
    {
        /// <summary>
        /// Nested lookup used by ReadLocation: each level is keyed by a location code string, and
        /// the entry under key "n" holds the name for that level.
        /// </summary>
        private static Dictionary<string, object> area;

        /// <summary>
        /// Sets the status to the 离线 member and creates a Signature so Signature is not null before
        /// any reader runs.
        /// </summary>
        public Friend()
        {
            this.QQStatus = Robot.Framework.QQStatus.离线;
            this.Signature = new Signature();
        }

        /// <summary>
        /// Renders as nickname then number in parentheses, for example "nick(10001)".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}({1})", this.NickName, this.QQ);
        }

        /// <summary>
        /// Reads a ushort entry count, then that many pairs of a ushort tag and a token. Entries
        /// with a null or empty token are skipped but still counted, unknown tags are ignored, and
        /// an exception stops the loop while keeping fields already set.
        /// </summary>
        internal void ReadDetail(ByteBuffer buf)
        {
            try
            {
                ushort count = buf.ReadUInt16();
                while (count > 0)
                {
                    ushort code = buf.ReadUInt16();
                    byte[] data = buf.ReadToken();
                    if ((data != null) && (data.Length != 0))
                    {
                        // Single-byte fields read only data[0], and string fields are decoded as
                        // UTF-8; both rely on the non-empty check above.
                        switch (code)
                        {
                            case 0x4e22:
                                this.NickName = Encoding.UTF8.GetString(data);
                                break;

                            case 0x4e25:
                                this.Zipcode = Encoding.UTF8.GetString(data);
                                break;

                            case 0x4e26:
                                this.Address = Encoding.UTF8.GetString(data);
                                break;

                            case 0x4e27:
                                this.Phone = Encoding.UTF8.GetString(data);
                                break;

                            case 0x4e29:
                                this.Gender = (Gender) data[0];
                                break;

                            case 0x4e2a:
                                this.Name = Encoding.UTF8.GetString(data);
                                break;

                            case 0x4e2b:
                                this.Email = Encoding.UTF8.GetString(data);
                                break;

                            case 0x4e2d:
                                this.HomePage = Encoding.UTF8.GetString(data);
                                break;

                            case 0x4e2e:
                            case 0x4e2f:
                            case 0x4e31:
                                break;

                            case 0x4e30:
                                this.Mobile = Encoding.UTF8.GetString(data);
                                break;

                            case 0x4e33:
                                this.Intro = Encoding.UTF8.GetString(data);
                                break;

                            case 0x4e35:
                                this.School = Encoding.UTF8.GetString(data);
                                break;

                            // The byte is a 1-based index into the 12-name list; 0 or anything
                            // above 12 leaves Xingzuo unchanged.
                            case 0x4e36:
                            {
                                int index = data[0];
                                if ((index > 0) && (index <= 12))
                                {
                                    this.Xingzuo = new string[] { "水瓶座", "双鱼座", "白羊座", "金牛座", "双子座", "巨蟹座", "狮子座", "处女座", "天秤座", "天蝎座", "射手座", "摩羯座" }[index - 1];
                                }
                                break;
                            }
                            // Same 1-based rule, indexing one character of the 12-character string
                            // and storing it as a string.
                            case 0x4e37:
                            {
                                int index = data[0];
                                if ((index > 0) && (index <= 12))
                                {
                                    this.Shengxiao = "鼠牛虎兔龙蛇马羊猴鸡狗猪"[index - 1].ToString();
                                }
                                break;
                            }
                            // Four bytes are a big-endian year followed by month and day. For
                            // example 0x07,0xD0,5,20 gives (7<<8)|208 = 2000, so the date is
                            // 2000-05-20. A zero in any byte skips the field.
                            case 0x4e3f:
                                if (((data.Length == 4) && (data[0] > 0)) && ((data[1] > 0) && (data[2] > 0)) && (data[3] > 0))
                                {
                                    try
                                    {
                                        // A month or day that does not exist, such as 2 and 30,
                                        // makes the DateTime constructor throw; the empty catch
                                        // keeps the earlier Birthday and lets the loop go on.
                                        this.Birthday = new DateTime((data[0] << 8) | data[1], data[2], data[3]);
                                    }
                                    catch
                                    {
                                    }
                                }
                                break;

                            case 0x4e40:
                                this.Area = this.ReadLocation(data);
                                break;

                            case 0x4e41:
                            case 0x4e42:
                            case 0x4e43:
                                break;

                            case 0x4e45:
                                this.Age = data[0];
                                break;

                            case 0x4e49:
                            case 0x4e4b:
                                break;

                            // Index into the eight education names is 1-based; 0 or values above 8
                            // leave Xueli unchanged.
                            case 0x4e4f:
                            {
                                string[] degrees = new string[] { "小学及以下", "初中", "高中", "中专", "大专", "本科", "研究生", "博士及以上" };
                                if ((data[0] > 0) && (data[0] <= degrees.Length))
                                {
                                    this.Xueli = degrees[data[0] - 1];
                                }
                                break;
                            }
                            // Two big-endian 16-bit values, category then detail, both 1-based.
                            // For bytes 0,2,0,16, category 2 picks the second category name and
                            // detail 16 adds a space and the sixteenth detail name. A detail out
                            // of range leaves only the category, and a category out of range sets
                            // nothing.
                            case 0x4e53:
                                if (data.Length == 4)
                                {
                                    int category = (data[0] << 8) | data[1];
                                    int detail = (data[2] << 8) | data[3];
                                    string[] categories = new string[] { "在校学生", "固定工作者", "自由职业者", "待业/无业/失业", "退休", "其他" };
                                    string[] details = new string[] { 
                                        "幼儿园朋友", "小学生", "初中生", "高中生", "中专生/技校生", "大专生", "本科生", "研究生", "博士及博士后", "销售", "个体经营/零售", "市场/市场拓展/公关", "商务/采购/贸易", "酒店/餐饮/旅游/其他服务", "客户服务/技术支持", "计算机/互联网/IT", 
                                        "通信技术", "美术/设计/创意", "电子/半导体/仪器仪表", "电气/能源/动力", "生产/加工/制造", "工程/机械", "技工", "交通/仓储/物流", "建筑/房地产/装修/物管", "金融/银行/证券/投资", "财务/审计/统计", "保险", "法律", "教育/培训", "医疗/卫生", "经营管理/高级管理", 
                                        "人力资源", "政府工作人员", "美容/保健", "行政/后勤", "生物/制药/医疗器械", "化工", "能源/矿产/地质勘查", "军人/警察", "文体/影视/写作/媒体", "学术/科研", "翻译", "农村外出务工人员", "农村牧渔劳动者"
                                     };
                                    if ((category > 0) && (category <= categories.Length))
                                    {
                                        this.Work = categories[category - 1];
                                        if ((detail > 0) && (detail <= details.Length))
                                        {
                                            this.Work = this.Work + " " + details[detail - 1];
                                        }
                                    }
                                }
                                break;

                            case 0x4e54:
                                this.EnName = Encoding.UTF8.GetString(data);
                                break;

                            case 0x520b:
                            case 0x520f:
                                break;

                            case 0x5dc2:
                                this.Guxiang = this.ReadLocation(data);
                                break;

                            case 0x6597:
                                this.QQAge = data[0];
                                break;
                        }
                    }
                    count--;
                }
            }
            catch (Exception exception)
            {
                QQLog.Error("详细信息解析错误", exception);
            }
        }

        /// <summary>
        /// Fixed layout: ushort header, age byte, gender byte, a one-byte length and that many
        /// UTF-8 bytes of nickname. The 32 bytes after it are read and discarded so the buffer ends
        /// past the whole record.
        /// </summary>
        internal void ReadInfo(ByteBuffer buf)
        {
            try
            {
                this.Header = buf.ReadUInt16();
                this.Age = buf.ReadByte();
                this.Gender = (Gender) buf.ReadByte();
                byte length = buf.ReadByte();
                this.NickName = buf.ReadUTF8String(length);
                buf.ReadBytes(0x20);
            }
            catch (Exception exception)
            {
                QQLog.Error("好友信息读取错误", exception);
            }
        }

        /// <summary>
        /// Skips 8 leading bytes, takes the status byte, then consumes 29 more bytes so the next
        /// record starts at the right offset.
        /// </summary>
        internal void ReadOnlineInfo(ByteBuffer buf)
        {
            try
            {
                buf.ReadBytes(8);
                this.QQStatus = (QQStatus) buf.ReadByte();
                buf.ReadBytes(0x1d);
            }
            catch (Exception exception)
            {
                QQLog.Error("读取在线信息错误", exception);
            }
        }

        /// <summary>
        /// Fixed layout: uint number, gender, one skipped byte, age, one skipped byte, status,
        /// length-prefixed UTF-8 nickname, 12-byte location block, ushort header and 3 trailing
        /// bytes.
        /// </summary>
        internal void ReadSearchResult(ByteBuffer buf)
        {
            try
            {
                this.QQ = buf.ReadUInt32();
                this.Gender = (Gender) buf.ReadByte();
                buf.ReadByte();
                this.Age = buf.ReadByte();
                buf.ReadByte();
                this.QQStatus = (QQStatus) buf.ReadByte();
                byte count = buf.ReadByte();
                this.NickName = Encoding.UTF8.GetString(buf.ReadBytes(count));
                this.Area = this.ReadLocation(buf.ReadBytes(12));
                this.Header = buf.ReadUInt16();
                buf.ReadBytes(3);
            }
            catch (Exception exception)
            {
                QQLog.Error("条件查找搜索结果", exception);
            }
        }

        /// <summary>
        /// The record is prefixed by a one-byte length and is copied into its own buffer. The outer
        /// buffer therefore moves exactly past the record even if parsing of the inner one stops
        /// early or leaves bytes unread.
        /// </summary>
        internal void ReadSearchResult1(ByteBuffer buf)
        {
            try
            {
                ushort length = buf.ReadByte();
                byte[] data = buf.ReadBytes(length);
                ByteBuffer record = new ByteBuffer(data);
                this.QQ = record.ReadUInt32();
                record.ReadByte();
                this.QQStatus = (QQStatus) record.ReadByte();
                record.ReadBytes(4);
                length = record.ReadByte();
                this.NickName = record.ReadUTF8String(length);
                this.Header = record.ReadUInt16();
                record.ReadByte();
                this.Area = this.ReadLocation(record.ReadBytes(12));
                // Kept as raw bytes and only exposed internally through AddFriendToken.
                this.AddFriendToken = record.ReadToken();
                record.ReadUInt16();
                this.Gender = (Gender) record.ReadByte();
                this.Age = record.ReadByte();
            }
            catch (Exception exception)
            {
                QQLog.Error("精确查找搜索结果解析错误", exception);
            }
        }

        /// <summary>
        /// Splits 12 bytes into three 4-byte ASCII codes with leading NULs trimmed, then walks area
        /// level by level. With codes A, B, C it appends area[A]["n"], then a space and
        /// area[A][B]["n"], then a space and area[A][B][C]["n"], stopping at the first level that
        /// is missing or has no "n".
        /// </summary>
        private string ReadLocation(byte[] data)
        {
            // Starts empty so a failed or partial lookup returns only the names found before the
            // stop, possibly none.
            string location = string.Empty;
            try
            {
                ByteBuffer buffer = new ByteBuffer(data);
                string joined = string.Format("{0},{1},{2}", Encoding.ASCII.GetString(buffer.ReadBytes(4)).TrimStart('\0'), Encoding.ASCII.GetString(buffer.ReadBytes(4)).TrimStart('\0'), Encoding.ASCII.GetString(buffer.ReadBytes(4)).TrimStart('\0'));
                if (!string.IsNullOrWhiteSpace(joined))
                {
                    // The codes are re-split from the joined text, so a comma inside a code gives
                    // more than three parts and the lookup is skipped.
                    string[] codes = joined.Split(",".ToCharArray());
                    if (((codes.Length == 3) && !string.IsNullOrWhiteSpace(codes[0])) && area.ContainsKey(codes[0]))
                    {
                        Dictionary<string, object> top = area[codes[0]] as Dictionary<string, object>;
                        if ((top != null) && top.ContainsKey("n"))
                        {
                            // The top-level name is cast with as, while the lower levels use
                            // ToString, so only the top level requires a string value.
                            location = location + (top["n"] as string);
                            if (top.ContainsKey(codes[1]))
                            {
                                Dictionary<string, object> child = top[codes[1]] as Dictionary<string, object>;
                                if ((child != null) && child.ContainsKey("n"))
                                {
                                    location = (location + " ") + (child["n"]?.ToString());
                                    if (child.ContainsKey(codes[2]))
                                    {
                                        Dictionary<string, object> grandchild = child[codes[2]] as Dictionary<string, object>;
                                        if ((grandchild != null) && grandchild.ContainsKey("n"))
                                        {
                                            location = (location + " ") + (grandchild["n"]?.ToString());
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception, such as a block shorter than 12 bytes, is logged and the partial
                // location is still returned.
                QQLog.Error("地区解析错误", exception);
            }
            return location;
        }

        /// <summary>
        /// Excluded from JavaScriptSerializer output, so any object can be attached here without
        /// affecting serialization.
        /// </summary>
        [ScriptIgnore]
        public object Tag { get; set; }

        public string Zipcode { get; set; }

        public string Address { get; set; }

        public string Phone { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public string HomePage { get; set; }

        public string Mobile { get; set; }

        public string Intro { get; set; }

        public string School { get; set; }

        public string Guxiang { get; set; }

        public string EnName { get; set; }

        public byte QQAge { get; set; }

        /// <summary>
        /// Left at default(DateTime) when no valid birthday entry was read.
        /// </summary>
        public DateTime Birthday { get; set; }

        public string Shengxiao { get; set; }

        public string Xingzuo { get; set; }

        public string Work { get; set; }

        public string Xueli { get; set; }

        /// <summary>
        /// Filled by ReadInfo and both search readers as a ushort read from the stream.
        /// </summary>
        public ushort Header { get; set; }

        public uint QQ { get; set; }

        public string NickName { get; set; }

        public string Remark { get; set; }

        public byte GroupId { get; set; }

        public byte Age { get; set; }

        public Gender Gender { get; set; }

        /// <summary>
        /// Set from one raw byte by ReadOnlineInfo and the search readers, cast to the enum without
        /// a range check.
        /// </summary>
        public QQStatus QQStatus { get; set; }

        public Signature Signature { get; set; }

        public string IP { get; set; }

        /// <summary>
        /// Holds the names joined with spaces by ReadLocation, or an empty string when no code
        /// matched.
        /// </summary>
        public string Area { get; set; }

        public ushort Level { get; set; }

        /// <summary>
        /// Token from ReadSearchResult1; it stays null unless that reader got that far.
        /// </summary>
        internal byte[] AddFriendToken { get; set; }
    }
}
