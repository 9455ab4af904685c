/*
 * Protobuf-net contracts for one message record and its headers, plus a ToString that flattens the
 * record's rich text into a marker string. A Msg combines a MsgHead, a ContentHead and an
 * im_msg_body.MsgBody. The MsgHead holds sender, receiver, type, sequence and time, with optional
 * group, discuss, C2CTmpMsgHead, multi-transmit and ext-group sub-messages. Protobuf-net maps
 * every field by its ProtoMember tag, so renumbering a tag breaks wire compatibility. ToString
 * reads the shared Util.SymbolFaceInfos table and, for some image elements, writes a file into the
 * system temp folder, so it has side effects on disk.
 */
using ProtoBuf;
using System;
using System.IO;
using System.Text;
using Robot.Framework.Utils;
using im.msg;

namespace im.msf.msgcomm
{
    /// <summary>
    /// Only a scope for the nested contracts; it has no members and no ProtoContract of its own.
    /// </summary>
    internal class msg_comm
    {
        /// <summary>
        /// Carried at MsgHead tag 8. Every field is optional, so an absent number reads as 0 and an
        /// absent string or byte array reads as null.
        /// </summary>
        [ProtoContract]
        internal class C2CTmpMsgHead
        {
            [ProtoMember(1)]
            public uint c2c_type { get; set; }

            [ProtoMember(2)]
            public uint service_type { get; set; }

            [ProtoMember(3)]
            public long group_uin { get; set; }

            [ProtoMember(4)]
            public long group_code { get; set; }

            [ProtoMember(5)]
            public byte[] sig { get; set; }

            [ProtoMember(6)]
            public uint sig_type { get; set; }

            [ProtoMember(7)]
            public string from_phone { get; set; }

            [ProtoMember(8)]
            public string to_phone { get; set; }

            [ProtoMember(9)]
            public uint lock_display { get; set; }

            [ProtoMember(10)]
            public uint direction_flag { get; set; }

            [ProtoMember(11)]
            public byte[] reserved { get; set; }
        }
        /// <summary>
        /// Carried at Msg tag 2. The four counters are plain uints with no checks here, so any
        /// relation between pkg_num and pkg_index is up to the code that fills them.
        /// </summary>
        [ProtoContract]
        internal class ContentHead
        {
            [ProtoMember(1)]
            public uint pkg_num { get; set; }

            [ProtoMember(2)]
            public uint pkg_index { get; set; }

            [ProtoMember(3)]
            public uint div_seq { get; set; }

            [ProtoMember(4)]
            public uint auto_reply { get; set; }
        }
        /// <summary>
        /// Carried at MsgHead tag 13. discuss_name and discuss_remark are raw byte arrays rather
        /// than strings, and nothing in this class decodes them.
        /// </summary>
        [ProtoContract]
        internal class DiscussInfo
        {
            [ProtoMember(1)]
            public long discuss_info_seq { get; set; }

            [ProtoMember(2)]
            public byte[] discuss_name { get; set; }

            [ProtoMember(3)]
            public byte[] discuss_remark { get; set; }

            [ProtoMember(4)]
            public uint discuss_type { get; set; }

            [ProtoMember(5)]
            public long discuss_uin { get; set; }
        }
        [ProtoContract]
        internal class ExtGroupKeyInfo
        {
            [ProtoMember(1)]
            public uint cur_max_seq { get; set; }

            [ProtoMember(2)]
            public long cur_time { get; set; }

            [ProtoMember(3)]
            public uint operate_by_parents { get; set; }

            [ProtoMember(4)]
            public byte[] ext_group_info { get; set; }
        }
        [ProtoContract]
        internal class GroupInfo
        {
            [ProtoMember(1)]
            public long group_code { get; set; }

            [ProtoMember(2)]
            public uint group_type { get; set; }

            [ProtoMember(3)]
            public long group_info_seq { get; set; }

            /// <summary>
            /// Marked IsRequired, unlike the other fields of GroupInfo, so protobuf-net writes it
            /// even when it holds its default. The other fields are dropped at their defaults.
            /// </summary>
            [ProtoMember(4, IsRequired = true)]
            public byte[] group_card { get; set; }

            [ProtoMember(5)]
            public byte[] group_rank { get; set; }

            [ProtoMember(6)]
            public uint group_level { get; set; }

            [ProtoMember(7)]
            public uint group_card_type { get; set; }

            [ProtoMember(8)]
            public byte[] group_name { get; set; }
        }
        /// <summary>
        /// The three parts sit at tags 1 to 3, and any of them is null after a read if the peer
        /// omitted it. ToString tests only msg_body and its rich_text.
        /// </summary>
        [ProtoContract]
        internal class Msg
        {
            [ProtoMember(1)]
            public msg_comm.MsgHead msg_head { get; set; }

            [ProtoMember(2)]
            public msg_comm.ContentHead content_head { get; set; }

            [ProtoMember(3)]
            public im_msg_body.MsgBody msg_body { get; set; }

            /// <summary>
            /// Builds the text by appending, in order: the voice marker, then the fragments of each
            /// rich-text element in list order. Missing parts contribute nothing.
            /// </summary>
            public override string ToString()
            {
                // Starts empty, so a record without a body or rich text renders as an empty string
                // rather than null.
                string sb = "";
                if (this.msg_body != null && this.msg_body.rich_text != null)
                {
                    // The voice part comes before every element. For example, file_name "v1" gives
                    // "[Voice]v1[/Voice]".
                    if (this.msg_body.rich_text.ptt != null)
                    {
                        sb += string.Format("[Voice]{0}[/Voice]", this.msg_body.rich_text.ptt.file_name);
                    }
                    if (this.msg_body.rich_text.elems != null)
                    {
                        // Each element is tested against all six kinds in a fixed order: text,
                        // face, rich_msg, not_online_image, custom_face, then qqwallet_msg. An
                        // element carrying both text and a face therefore yields the text followed
                        // by the face marker.
                        this.msg_body.rich_text.elems.ForEach(delegate (im_msg_body.Elem c)
                        {
                            // Null text and text that is empty or only whitespace are skipped
                            // entirely.
                            if (c.text != null && !string.IsNullOrWhiteSpace(c.text.msg))
                            {
                                string text = c.text.msg;
                                // Every occurrence of each table Value is replaced with
                                // [Face:Key], and entries are applied in the table's enumeration
                                // order. A later entry therefore sees text that earlier entries
                                // have already rewritten. The IndexOf test only avoids calling
                                // Replace when there is no match.
                                foreach (var item in Robot.Framework.Utils.Util.SymbolFaceInfos)
                                {
                                    if (text.IndexOf(item.Value) != -1)
                                        text = text.Replace(item.Value, $"[Face:{item.Key}]");
                                }
                                sb += text;
                            }
                            if (c.face != null)
                            {
                                // The face index goes straight into the marker. For example, index
                                // 14 becomes [face14.gif].
                                sb += string.Format("[face{0}.gif]", c.face.index);
                            }
                            if (c.rich_msg != null)
                            {
                                sb += c.rich_msg.template;
                            }
                            if (c.not_online_image != null)
                            {
                                // The file name arrives as bytes and is decoded as UTF-8 before
                                // any extension test.
                                string text = Encoding.UTF8.GetString(c.not_online_image.file_path);
                                // Only names ending in ".jpg" or ".png" (case-sensitive) take the
                                // branch that writes a file. Other names get ".jpg" appended and
                                // write nothing; for example, "b.gif" gives [图片=b.gif.jpg/].
                                if (text.EndsWith(".jpg") || text.EndsWith(".png"))
                                {
                                    // The temp path is made absolute and given a trailing
                                    // separator below. Without that separator, the prefix test
                                    // would also match a sibling folder whose name merely starts
                                    // with the temp folder's name.
                                    string tempFolder = System.IO.Path.GetFullPath(System.IO.Path.GetTempPath());
                                    if (!tempFolder.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                                        tempFolder += System.IO.Path.DirectorySeparatorChar;
                                    // GetFullPath resolves any ".." segments before the prefix
                                    // test. A name that is rooted, or that climbs out of the temp
                                    // folder, fails the test, so no file is written, although the
                                    // marker is still appended. A ".png" name is stored as ".jpg".
                                    string tempImage = System.IO.Path.GetFullPath(System.IO.Path.Combine(tempFolder, text.Replace(".png", ".jpg")));
                                    // The write happens only when the resolved path stays under
                                    // the temp folder.
                                    if (tempImage.StartsWith(tempFolder, StringComparison.OrdinalIgnoreCase))
                                        File.WriteAllText(tempImage, Encoding.UTF8.GetString(c.not_online_image.download_path));
                                    // For example, "a.png" appends [图片=a.jpg/]. Replace rewrites
                                    // every ".png" in the name, not only the suffix.
                                    sb += $"[图片={text.Replace(".png", ".jpg")}/]";
                                }
                                else
                                    sb += string.Format("[图片={0}.jpg/]", Encoding.UTF8.GetString(c.not_online_image.file_path));
                            }
                            if (c.custom_face != null)
                            {
                                // custom_face.file_path is inserted as is, with no extension added
                                // and no file written.
                                sb += string.Format("[图片={0}/]", c.custom_face.file_path);
                            }
                            if (c.qqwallet_msg != null)
                            {
                                // The wallet element renders itself through its own ToString.
                                sb += c.qqwallet_msg.ToString();
                            }
                        });
                    }
                }
                // The result is the concatenation of all fragments, with no separators between
                // elements.
                return sb;
            }
        }
        /// <summary>
        /// Tags run 1 to 28 in order. Six fields are nested messages: c2c_tmp_msg_head, group_info,
        /// discuss_info, mutiltrans_head, msg_inst_ctrl and ext_group_key_info. Each of these is
        /// null when absent.
        /// </summary>
        [ProtoContract]
        internal class MsgHead
        {
            [ProtoMember(1)]
            public long from_uin { get; set; }

            [ProtoMember(2)]
            public long to_uin { get; set; }

            [ProtoMember(3)]
            public uint msg_type { get; set; }

            [ProtoMember(4)]
            public uint c2c_cmd { get; set; }

            [ProtoMember(5)]
            public uint msg_seq { get; set; }

            [ProtoMember(6)]
            public uint msg_time { get; set; }

            [ProtoMember(7)]
            public long msg_uid { get; set; }

            [ProtoMember(8)]
            public msg_comm.C2CTmpMsgHead c2c_tmp_msg_head { get; set; }

            [ProtoMember(9)]
            public msg_comm.GroupInfo group_info { get; set; }

            [ProtoMember(10)]
            public uint from_appid { get; set; }

            [ProtoMember(11)]
            public uint from_instid { get; set; }

            [ProtoMember(12)]
            public uint user_active { get; set; }

            [ProtoMember(13)]
            public msg_comm.DiscussInfo discuss_info { get; set; }

            [ProtoMember(14)]
            public string from_nick { get; set; }

            [ProtoMember(15)]
            public long auth_uin { get; set; }

            [ProtoMember(16)]
            public string auth_nick { get; set; }

            [ProtoMember(17)]
            public uint msg_flag { get; set; }

            [ProtoMember(18)]
            public string auth_remark { get; set; }

            [ProtoMember(19)]
            public string group_name { get; set; }

            [ProtoMember(20)]
            public msg_comm.MutilTransHead mutiltrans_head { get; set; }

            /// <summary>
            /// Reuses the InstCtrl contract from im_msg_head, the same type carried at Head tag 10.
            /// </summary>
            [ProtoMember(21)]
            public im_msg_head.InstCtrl msg_inst_ctrl { get; set; }

            [ProtoMember(22)]
            public uint public_account_group_send_flag { get; set; }

            [ProtoMember(23)]
            public uint wseq_in_c2c_msghead { get; set; }

            [ProtoMember(24)]
            public long cpid { get; set; }

            [ProtoMember(25)]
            public msg_comm.ExtGroupKeyInfo ext_group_key_info { get; set; }

            [ProtoMember(26)]
            public string multi_compatible_text { get; set; }

            [ProtoMember(27)]
            public uint auth_sex { get; set; }

            /// <summary>
            /// A bool is encoded as a varint 0 or 1. When left false it is omitted on write.
            /// </summary>
            [ProtoMember(28)]
            public bool is_src_msg { get; set; }
        }
        /// <summary>
        /// Carried at MsgHead tag 20, and holds two plain uints.
        /// </summary>
        [ProtoContract]
        internal class MutilTransHead
        {
            [ProtoMember(1)]
            public uint status { get; set; }

            [ProtoMember(2)]
            public uint msgId { get; set; }
        }
    }
}
