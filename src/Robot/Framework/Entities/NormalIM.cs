/*
 * Builds outgoing one-to-one message payloads from bracket-tagged message parts and parses
 * incoming packets back into the same tag text. GetFragments takes parts such as face tags, image,
 * voice, xml and json tags and plain text. It yields either one protobuf multi-message transmit,
 * for long or brace-wrapped content, or a series of type-tagged byte fragments of at most 699
 * bytes. Read chooses a header layout from the command and the variant, fills the sender, time,
 * fragment counters and text, and hands the tagged body to ReadMessage. ReadMessage writes image
 * and voice data into the temp directory, can fetch forwarded long messages over HTTP, and can
 * raise pay events on the client. Concat rejoins the fragments of one message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Robot.Framework.im.msg.hummer;
using Robot.Framework.Packets;
using Robot.Framework.SDK;
using Robot.Framework.Utils;
using im.longconn.longmsg;
using im.msf.msgcomm;
using im.msf.msgsvc.msgtransmit;
using im.msg;
using static im.msg.im_msg_body;
using static im.msg.im_msg_head;

namespace Robot.Framework.Entities
{
    /// <summary>
    /// One private chat message, both the decoded form of a received packet and the static helpers
    /// that encode outgoing text; most instances need client set, because ReadMessage uses its user
    /// credentials and events.
    /// </summary>
    class NormalIM
    {
        /// <summary>
        /// Counter shared by every instance; MsgId steps it and is the only code here that changes
        /// it.
        /// </summary>
        private static ushort msgId;

        internal Dictionary<string, string> ImageToken = new Dictionary<string, string>();

        /// <summary>
        /// Used only by Concat; marks the result as one complete fragment and leaves client null,
        /// so a joined message cannot run ReadMessage paths that use the client.
        /// </summary>
        private NormalIM()
        {
            TotalFragments = 1;
            FragmentSequence = 0;
        }

        /// <summary>
        /// Leaves TotalFragments and FragmentSequence at zero; Read sets them from the packet when
        /// its branch carries them.
        /// </summary>
        public NormalIM(QQClient client)
        {
            this.client = client;
        }


        public QQClient client { get; set; }

        //静态方法 消息头中的msg_id
        private static ushort MsgId()
        {
            // Steps, then masks to 15 bits, so the value wraps from 0x7fff to 0 and the zero check
            // turns that into 1; results stay in the range 1 to 32767.
            msgId++;
            msgId = (ushort)(msgId & 0x7fff);
            if (msgId == 0) msgId++;
            return msgId;
        }

        public uint Sender { get; set; }

        public uint Receiver { get; set; }

        internal uint Sequence { get; set; }

        public bool AutoReply { get; set; }

        internal NormalIMType MsgType { get; set; }

        public bool IsFirstVibration { get; set; }

        /// <summary>
        /// Fragment count and this fragment's index, read from the packet in the 0x0E09 and TEXT
        /// branches; a caller can gather fragments until all TotalFragments have arrived and pass
        /// them to Concat.
        /// </summary>
        internal byte TotalFragments { get; set; }

        internal byte FragmentSequence { get; set; }

        /// <summary>
        /// 消息序号与时间：同一消息的分片相同
        /// </summary>
        internal ushort Number { get; set; }

        /// <summary>
        /// Set from SendTime through Util.GetTimeSpan in the default branches of Read, next to
        /// Number.
        /// </summary>
        internal uint Time { get; set; }

        /// <summary>
        /// Read only from TEXT bodies and from the 0x0C17 layout of Command00CE.
        /// </summary>
        internal uint MessageId { get; set; }

        /// <summary>
        /// 发送时间
        /// </summary>
        public DateTime SendTime { get; set; }

        /// <summary>
        /// 消息内容
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 字体样式
        /// </summary>
        public FontStyle FontStyle { get; set; }

        /// <summary>
        /// Filled only by the 0x0C17 branch of Command0017, from each byte the body loop reads as
        /// its marker or text byte.
        /// </summary>
        internal byte[] MessageBytes { get; set; }

        /// <summary>
        /// Set by ReadMessage when a rich 0x19 element carries red bag data; left null otherwise.
        /// </summary>
        internal RedBagEventArgs redbag { get; set; } //红包

        /// <summary>
        /// Appends the Message of each item in list order, not by FragmentSequence, so callers must
        /// pass fragments already sorted; for example "Hel" then "lo" gives "Hello". Only
        /// AutoReply, Sender and SendTime are taken from the first item.
        /// </summary>
        internal static NormalIM Concat(List<NormalIM> msgs)
        {
            NormalIM msg = null;
            try
            {
                // An empty list returns null; a null list throws inside the try, is logged, and
                // also yields null.
                if (msgs.Count() == 0) return null;
                StringBuilder sb = new StringBuilder();
                msgs.ForEach(m => sb.Append(m.Message));
                msg = new NormalIM()
                {
                    AutoReply = msgs[0].AutoReply,
                    Sender = msgs[0].Sender,
                    SendTime = msgs[0].SendTime,
                    Message = sb.ToString()
                };
            }
            catch (Exception ex)
            {
                QQLog.Error("链接qq消息分片错误", ex);
            }
            return msg;
        }

        /// <summary>
        /// Returns the payloads the caller sends in order; isLongMsg tells it whether the list
        /// holds one serialized multi-message transmit or raw fragments. Parts that fail to load
        /// are replaced in the caller's array by placeholder text, so the array is changed in
        /// place.
        /// </summary>
        internal static List<byte[]> GetFragments(QQClient client, string[] Messages, uint ReceiveQQ, out bool isLongMsg, uint length = 0)
        {
            // Set before the try so the out value is defined even if an exception ends the call
            // early.
            isLongMsg = false;
            List<byte[]> ResultList = new List<byte[]>();
            msg_transmit.PbMultiMsgTransmit MultiMsg = null;

            try
            {
                //注意 为了折叠 消息 大于700 或者 json 数据 原始协议再包装
                if (length > 700 || (Messages[0].TrimStart().StartsWith("{") && Messages[0].TrimEnd().EndsWith("}")))
                {
                    isLongMsg = true;
                    ByteBuffer buf = new ByteBuffer();
                    MultiMsg = new msg_transmit.PbMultiMsgTransmit();
                    MultiMsg.msg = new List<msg_comm.Msg>();
                    var msg = new msg_comm.Msg()
                    {
                        msg_body = new MsgBody()
                        {
                            rich_text = new RichText()
                            {
                                elems = new List<Elem>()
                            }
                        }
                    };
                    // Head fields are fixed values; msg_seq and msg_uid are constants and do not
                    // come from MsgId.
                    msg_comm.MsgHead head = new msg_comm.MsgHead();
                    head.from_uin = client.User.QQ;
                    head.to_uin = ReceiveQQ;
                    head.msg_type = 9; //文本消息
                    head.c2c_cmd = 11;
                    head.msg_seq = 222;
                    // ToLocalTime treats the parsed epoch as UTC, so subtracting it from local Now
                    // gives seconds since the Unix epoch.
                    head.msg_time = (uint)(DateTime.Now - DateTime.Parse("1970-1-1").ToLocalTime()).TotalSeconds;
                    head.msg_uid = 3955421512;
                    head.from_nick = client.User.NickName;
                    //注意 消息合并转发 head 中要有 mutiltrans_head
                    head.mutiltrans_head = new msg_comm.MutilTransHead() { msgId = 1 };
                    msg.msg_head = head;
                    //注意 json 数据 肯定要原始转发 字符串中包含 { 或者 [ 开始包含 } 或者 ] 结尾

                    if (Messages[0].TrimStart().StartsWith("{") && Messages[0].TrimEnd().EndsWith("}"))
                    {
                        Text t = new Text();
                        t.str = Encoding.UTF8.GetBytes(Messages[0]);
                        t.attr_6_buf = new byte[0];
                        t.buf = new byte[0];
                        msg.msg_body.rich_text.elems.Add(new Elem()
                        {
                            text = t
                        });
                    }
                    else
                    #region 普通消息
                    {
                        // Every part becomes at most one element, in order: a face, a picture, or
                        // text as the fallback.
                        for (int i = 0; i < Messages.Length; i++)
                        {
                            // The whole part must be the tag, with one to three digits and any
                            // letter case; "[face12]" matches, "hi [face12]" is sent as text.
                            var match = Regex.Match(Messages[i], @"^\[face(\d{1,3})\]$", RegexOptions.IgnoreCase);
                            if (match.Success)
                            {
                                int value = int.Parse(match.Groups[1].Value);
                                //表情的范围支持 1-255 大于255看适配
                                if (value < 255)
                                {
                                    Face face = new Face()
                                    {
                                        index = (uint)value,
                                        buf = new byte[] { 0, 1, 0, 4, 0x52, 0xCC, 0xF5, 0xD0 }
                                    };
                                    msg.msg_body.rich_text.elems.Add(new Elem()
                                    {
                                        face = face
                                    });
                                }
                                else
                                {
                                    // When FaceEmoji has no text for the index the part is
                                    // dropped, because the continue below skips the text fallback.
                                    string t = FaceEmoji.GetText(value);
                                    if (!string.IsNullOrEmpty(t))
                                    {
                                        var emotion = new hummer_commelem.MsgElemInfo_servtype33()
                                        {
                                            index = (uint)value,
                                            text = Encoding.UTF8.GetBytes(t),
                                            compat = Encoding.UTF8.GetBytes(t)
                                        };

                                        // Wraps the serialized servtype33 emotion in a common
                                        // element with service type 33.
                                        var face = new CommonElem()
                                        {
                                            service_type = 33,
                                            pb_elem = Util.PBSerialize(emotion)
                                        };

                                        msg.msg_body.rich_text.elems.Add(new Elem()
                                        {
                                            common_elem = face
                                        });
                                    }
                                }
                                continue;
                            }
                            // The lazy capture ends at the first "/]", so the path is everything
                            // between "=" and the closing "/]".
                            match = Regex.Match(Messages[i], @"^\[图片\=(.*?)/\]$", RegexOptions.IgnoreCase);
                            if (match.Success)
                            {
                                // Asks the server for an upload slot for the picture read from
                                // uri, waiting up to 60000 ms for the reply.
                                var cmd0x352 = new x0352OutPacket(client)
                                {
                                    subcmd = 1,
                                    ReceiveQQ = ReceiveQQ,
                                    uri = match.Groups[1].Value,
                                    //注意 离线图片的 发送方式 第二个参数 长消息要为true
                                    isLongMsg = true
                                };
                                byte[] RecvCode = null;
                                //如果是图片
                                x0352InPacket packet = null;
                                // If the file cannot be read no request is sent, packet stays null
                                // and the part falls back to placeholder text.
                                if (cmd0x352.ReadFile())
                                {
                                    packet = client.Send(cmd0x352, 60000) as x0352InPacket;
                                    if (packet != null && packet.ImageCode != null)
                                        RecvCode = packet.ImageCode;
                                }

                                // An empty rpt_msg_tryup_img_rsp list makes the [0] index throw;
                                // the outer catch then returns the list still empty, since the
                                // long path adds its only entry at the end.
                                if (packet != null && packet.cmd0x352_RspBody != null)
                                {
                                    NotOnlineImage notOnlineImage = new NotOnlineImage();
                                    notOnlineImage.file_path = Encoding.UTF8.GetBytes(match.Groups[1].Value);
                                    // Size, MD5 and dimensions come from the file loaded by
                                    // ReadFile; res_id links the element to the server's upload
                                    // slot.
                                    notOnlineImage.file_len = (uint)(cmd0x352.FileData.Length);
                                    //注意 b write1 的 图片 file_md5不变及为MD5 离线图片的MD5有区别
                                    notOnlineImage.pic_md5 = cmd0x352.md5;
                                    notOnlineImage.pic_height = (uint)cmd0x352.height;
                                    notOnlineImage.pic_width = (uint)cmd0x352.width;
                                    notOnlineImage.res_id = packet.cmd0x352_RspBody.rpt_msg_tryup_img_rsp[0].up_resid;
                                    msg.msg_body.rich_text.elems.Add(new Elem()
                                    {
                                        not_online_image = notOnlineImage
                                    });
                                    continue;
                                }
                                else
                                {
                                    // Sent as text below, as the plain path does.
                                    Messages[i] = "【无效图片】";
                                }
                            }

                            {
                                Text text = new Text();
                                text.str = Encoding.UTF8.GetBytes(Messages[i]);
                                text.attr_6_buf = new byte[0];
                                text.buf = new byte[0];
                                msg.msg_body.rich_text.elems.Add(new Elem()
                                {
                                    text = text
                                });
                                continue;
                            }
                        }
                    }

                    // The long path always adds one message holding every element, so ResultList
                    // has exactly one entry here.
                    MultiMsg.msg.Add(msg);
                    ResultList.Add(Util.PBSerialize(MultiMsg));

                    #endregion
                }
                else
                {
                    // data collects elements for the current fragment; each check below moves it
                    // into ResultList and starts a new one before an element would push it past
                    // 699 bytes.
                    ByteBuffer data = new ByteBuffer();
                    #region 普通消息
                    for (int i = 0; i < Messages.Length; i++)
                    {
                        var match = Regex.Match(Messages[i], @"^\[face(\d{1,3})\]$", RegexOptions.IgnoreCase);
                        if (match.Success)
                        {
                            var id = int.Parse(match.Groups[1].Value);
                            if (id < 255)
                            {
                                // A classic face takes 12 bytes; at position 690, 690 + 12 = 702 >
                                // 699, so the fragment is closed first.
                                if (data.Position + 12 > 699)//len(2 byte) ReadPackage(2) text(2+str.length) face(8) END,数量可能是 699
                                {
                                    //数据包将超过消息尾，以下是收尾工作
                                    ResultList.Add(data.ToArray());
                                    data = new ByteBuffer();
                                }

                                // The final byte is 0x41 plus the index, which Read turns back
                                // into a face number by subtracting 65.
                                data.Write(new byte[] { 0x02, 0x00, 0x09, 0x01, 0x00, 0x01, (byte)id, 0xff, 0x00, 0x02, 0x14, (byte)(0x41 + id) });
                            }
                            else
                            {
                                string t = FaceEmoji.GetText(id);
                                if (!string.IsNullOrEmpty(t))
                                {
                                    // Faces from 255 up are sent as a protobuf pb19_face whose
                                    // text and alias are both the FaceEmoji text.
                                    var emotion = new ClusterIM.pb19_face()
                                    {
                                        Face = new ClusterIM.pb53_face()
                                        {
                                            Info = new ClusterIM.FaceInfo()
                                            {
                                                Id = id,
                                                Text = t,
                                                Alias = t
                                            }
                                        }
                                    };
                                    var buf = Util.PBSerialize(emotion);
                                    // The 6 extra bytes are the 0x19 type, its two-byte length,
                                    // the subtype byte and the two-byte token length written
                                    // below.
                                    if (data.Position + buf.Length + 6 > 699)//len(2 byte) ReadPackage(2) text(2+str.length) face(8) END,数量可能是 699
                                    {
                                        //数据包将超过消息尾，以下是收尾工作
                                        ResultList.Add(data.ToArray());
                                        data = new ByteBuffer();
                                    }
                                    data.wb(0x19);
                                    // The outer length counts the subtype byte and the token's
                                    // two-byte length as well as the protobuf body.
                                    data.wus((ushort)(buf.Length + 3));
                                    data.wb(1);
                                    data.WriteToken(buf);
                                }
                                else
                                {
                                    // Unknown emoji indexes are dropped rather than sent as text.
                                    continue;
                                }
                            }
                            continue;
                        }

                        // Tags such as "[0x...]" with 6 to 8 hex digits are used only when
                        // Emoji.emojis lists the upper-case digits; others fall through and are
                        // sent as text.
                        match = Regex.Match(Messages[i], @"^\[0x([\da-f]{6,8})\]$", RegexOptions.IgnoreCase);
                        if (match.Success && Emoji.emojis.Contains(match.Groups[1].Value.ToUpper()))
                        {
                            byte[] e = match.Groups[1].Value.ToBytes();
                            // Written as a type 0x01 element whose length counts the subtype byte
                            // and the token length, followed by the bytes from ToBytes; no
                            // fragment size check is made here.
                            data.Write(new byte[] { 0x01, 0x00, (byte)(e.Length + 3), 0x01 });
                            data.WriteToken(e);
                            continue;
                        }

                        match = Regex.Match(Messages[i], @"^\[xml\]([\s\S]*?)\[/xml\]$", RegexOptions.IgnoreCase);
                        if (match.Success)
                        {
                            // xml and json parts are sent at once through client.SendMessage
                            // during fragment building, so they reach the receiver before the
                            // returned fragments and are not part of them.
                            client.SendMessage(ReceiveQQ, match.Groups[1].Value);
                            continue;
                        }
                        match = Regex.Match(Messages[i], @"^\[json\]([\s\S]*?)\[/json\]$", RegexOptions.IgnoreCase);
                        if (match.Success)
                        {
                            client.SendMessage(ReceiveQQ, match.Groups[1].Value);
                            continue;
                        }
                        match = Regex.Match(Messages[i], @"^\[图片\=(.*?)/\]$", RegexOptions.IgnoreCase);
                        if (match.Success)
                        {
                            // Unlike the long path this request does not set isLongMsg; the
                            // reply's ImageCode bytes are written into the fragment as they are.
                            var pic = new x0352OutPacket(client)
                            {
                                subcmd = 1,
                                ReceiveQQ = ReceiveQQ,
                                uri = match.Groups[1].Value
                            };
                            byte[] code = null;

                            //如果是图片
                            if (pic.ReadFile())
                            {
                                var packet = client.Send(pic, 60000) as x0352InPacket;
                                if (packet != null && packet.ImageCode != null)
                                    code = packet.ImageCode;
                            }
                            if (code != null)
                            {
                                // The whole image code must fit in the current fragment; otherwise
                                // the fragment is closed first and the code opens the next one.
                                if (data.Position + code.Length > 699)
                                {
                                    //数据包将超过消息尾，以下是收尾工作
                                    ResultList.Add(data.ToArray());
                                    data = new ByteBuffer();
                                }
                                data.Write(code);
                                continue;
                            }
                            else
                            {
                                // The placeholder fails the voice pattern below and is then
                                // encoded as ordinary text.
                                Messages[i] = "【无效图片】";
                            }
                        }

                        match = Regex.Match(Messages[i], @"^\[声音\=(.*?)/\]$", RegexOptions.IgnoreCase);
                        if (match.Success)
                        {
                            // Voice is sent at once as its own message; only a failed send leaves
                            // a placeholder in the text stream.
                            if (client.SendAudio(ReceiveQQ, match.Groups[1].Value))
                            {
                                continue;
                            }
                            Messages[i] = "【无效声音】";
                        }
                        // The text element's 6-byte header counts too; after a flush the whole
                        // fragment is free again.
                        var room = 699 - 6 - data.Position;
                        var body = new ByteBuffer();

                        // Text is split only between characters, so a UTF-8 sequence is never cut
                        // across fragments.
                        foreach (char c in Messages[i])
                        {
                            byte[] buf = Encoding.UTF8.GetBytes(c.ToString());
                            // When the next character would overflow, the text so far is closed as
                            // an element: type 0x01, length body + 3, subtype 0x01, body length,
                            // body. With a full 693-byte room, 231 three-byte characters fit and
                            // the 232nd starts a new fragment.
                            if (body.Position + buf.Length > room)
                            {
                                data.Write((byte)0x01);
                                data.Write((ushort)(body.Position + 3));
                                data.Write((byte)0x01);
                                data.Write((ushort)(body.Position));
                                data.Write(body.ToArray());
                                ResultList.Add(data.ToArray());
                                data = new ByteBuffer();
                                body = new ByteBuffer();
                                room = 699 - 6;
                            }
                            body.Write(buf);
                        }
                        // The last piece of text stays in data, so the following parts can share
                        // its fragment.
                        if (body.Position != 0)
                        {
                            data.Write((byte)0x01);
                            data.Write((ushort)(body.Position + 3));
                            data.Write((byte)0x01);
                            data.Write((ushort)(body.Position));
                            data.Write(body.ToArray());
                        }
                    }
                    #endregion
                    // Flushes the last partial fragment; with no encodable parts the list stays
                    // empty.
                    if (data.Position != 0)
                        ResultList.Add(data.ToArray());
                }
            }
            catch (Exception ex)
            {
                // Fragments built before the exception are still returned.
                QQLog.Error("拆分qq消息分片错误", ex);
            }
            return ResultList;
        }

        /// <summary>
        /// Consumes buf from its current position in a fixed order, so every skipped field must be
        /// read even when its value is not kept; Command and variant together choose the layout.
        /// </summary>
        internal void Read(QQClient client,ByteBuffer buf, QQCommand Command)
        {
            // Length is both the size of the skipped header block and a marker used in the 0x0C17
            // branch below.
            ushort Length = buf.ReadUInt16();
            buf.ReadBytes(Length);
            ushort variant = buf.ReadUInt16();
            Sender = buf.ReadUInt32();
            Receiver = buf.ReadUInt32();
            // Sixteen bytes are passed over before the message type.
            buf.ReadBytes(16);
            MsgType = (NormalIMType)buf.ReadUInt16();
            // IP messages carry only a time and an address, which becomes the Message text.
            if (MsgType == NormalIMType.IP)
            {
                buf.ReadUInt16();
                SendTime = buf.ReadDateTime();
                buf.ReadBytes(23);
                Message = buf.ReadIP();
                return;
            }
            else if (MsgType == NormalIMType.Reserved73)
            {
                // Reserved73 packets leave everything after the type unread.
                return;
            }
            #region 接受
            if (Command == QQCommand.Command0017)
            {
                switch (variant)
                {
                    case 0x0C17:
                        {
                            buf.ReadUInt16();
                            SendTime = buf.ReadDateTime();

                            //注意：分离群消息 dlen 10 为 临时群 else 普通好友消息 因为解析 9条以上消息均为 分片消息实际不需考虑
                            if (Length == 10)
                            {
                                buf.ReadBytes(11);
                            }
                            else
                            {
                                buf.ReadUInt16();
                                buf.ReadDateTime();
                                buf.ReadBytes(5);
                                TotalFragments = 1;
                                FragmentSequence = 0;
                                AutoReply = false;
                            }
                            #region 解析消息内容
                            // The last byte of the packet gives the size of the trailing font
                            // block, so the body loop stops before it and ReadWeb then reads the
                            // font.
                            byte len = buf.Get(buf.Length - 1);
                            ByteBuffer s2 = new ByteBuffer();
                            ByteBuffer rawMessage = new ByteBuffer(); //还原报文

                            while (buf.Position < buf.Length - len)
                            {
                                byte t = buf.ReadByte();
                                rawMessage.Write(t);
                                // A 0x14 byte is followed by the face code; subtracting 65
                                // reverses the 0x41 offset used when sending, so 0x46 becomes
                                // "[face5]".
                                if (t == 0x14)
                                    s2.Write(Encoding.Default.GetBytes(string.Format("[face{0}]", buf.ReadByte() - 65)));
                                else
                                    s2.Write(t);
                            }
                            MessageBytes = rawMessage.ToArray();
                            // The face tags are ASCII, so decoding the mixed bytes as GB2312 keeps
                            // them readable next to the GB2312 text.
                            Message = Encoding.GetEncoding("gb2312").GetString(s2.ToArray());
                            #endregion

                            FontStyle = new FontStyle().ReadWeb(buf);
                        }
                        break;
                    // This layout carries its own fragment count and index, so a split message can
                    // be gathered and joined with Concat.
                    case 0x0E09:
                        {
                            buf.ReadUInt16();//LingdDataLen 
                            SendTime = buf.ReadDateTime();
                            var flag = buf.ReadUInt16();
                            buf.ReadUInt32();
                            TotalFragments = buf.ReadByte();
                            FragmentSequence = buf.ReadByte();
                            buf.ReadBytes(3);
                            AutoReply = false;
    
                            byte len = buf.Get(buf.Length - 1);
                            ByteBuffer s1 = new ByteBuffer();
                            while (buf.Position < buf.Length - len)
                            {
                                byte t = buf.ReadByte();
                                if (t == 0x14)
                                    s1.Write(Encoding.Default.GetBytes(string.Format("[face{0}]", buf.ReadByte() - 65)));
                                else
                                    s1.Write(t);
                            }
                            Message = Encoding.GetEncoding("gb2312").GetString(s1.ToArray());

                            FontStyle = new FontStyle().ReadWeb(buf);
                        }
                        break;
                    // Number and Time are kept so fragments of one message can be matched; the
                    // body layout then depends on MsgType.
                    default:
                        {
                            Number = buf.ReadUInt16();
                            SendTime = buf.ReadDateTime();
                            Time = Util.GetTimeSpan(SendTime);
                            ushort unknown = buf.ReadUInt16();
                            switch (MsgType)
                            {
                                case NormalIMType.TEXT:
                                    {
                                        buf.ReadBytes(3);
                                        buf.ReadByte();
                                        TotalFragments = buf.ReadByte();
                                        FragmentSequence = buf.ReadByte();
                                        buf.ReadUInt16();
                                        // A 0x02 flag byte marks an automatic reply.
                                        AutoReply = buf.ReadByte() == 0x02;
                                        buf.ReadBytes(8);
                                        // This second time read replaces the one taken before the
                                        // type switch.
                                        SendTime = buf.ReadDateTime();
                                        MessageId = buf.ReadUInt32();
                                        FontStyle = new FontStyle().Read(buf);
                                        // Everything after the font style is the tagged element
                                        // list that ReadMessage decodes.
                                        Message = ReadMessage(Sender, buf);
                                    }
                                    break;
                                case NormalIMType.Vibration:
                                    // A vibration is treated as the first one when exactly four
                                    // bytes remain after the header.
                                    IsFirstVibration = (buf.Remaining == 4);
                                    break;
                            }
                        }
                        break;
                }
            }
            else if (Command == QQCommand.Command00CE)
            {
                switch (variant)
                {
                    case 0x0C17:
                        {
                            buf.ReadUInt16();
                            // Three times are read in a row; only the last one, just before
                            // MessageId, is kept.
                            SendTime = buf.ReadDateTime();
                            ushort unknown = buf.ReadUInt16();
                            SendTime = buf.ReadDateTime();
                            buf.ReadBytes(5);
                            buf.ReadBytes(8);
                            SendTime = buf.ReadDateTime();
                            MessageId = buf.ReadUInt32();
                            FontStyle = new FontStyle().Read(buf);
                            // Trailing NUL characters are trimmed from the text of this layout.
                            Message = ReadMessage(Sender, buf).TrimEnd('\0');
                        }
                        break;
                    default:
                        {
                            Number = buf.ReadUInt16();
                            SendTime = buf.ReadDateTime();
                            Time = Util.GetTimeSpan(SendTime);
                            ushort unknown = buf.ReadUInt16();
                            switch (MsgType)
                            {
                                case NormalIMType.TEXT:
                                    uint p = buf.ReadUInt32();
                                    TotalFragments = buf.ReadByte();
                                    FragmentSequence = buf.ReadByte();
                                    buf.ReadUInt16();
                                    AutoReply = buf.ReadByte() == 0x02;
                                    buf.ReadBytes(8);
                                    SendTime = buf.ReadDateTime();
                                    MessageId = buf.ReadUInt32();
                                    FontStyle = new FontStyle().Read(buf);
                                    Message = ReadMessage(Sender, buf);
                                    break;
                                case NormalIMType.Vibration:
                                    IsFirstVibration = (buf.Remaining == 4);
                                    break;
                            }
                        }
                        break;
                }
            }
            #endregion
        }


        /// <summary>
        /// Reads type byte and token pairs until the buffer ends and rebuilds the bracket tags
        /// GetFragments accepts. Some element types end the call early, so elements after them are
        /// not read.
        /// </summary>
        internal string ReadMessage(uint Sender, ByteBuffer buf)
        {
            // 0x06-图片 0x0A-语音 0x14-属性 0x19-表情 0x01-文本 0x02-Emoji
            StringBuilder s = new StringBuilder();

            while (buf.HasRemaining)
            {
                byte type = buf.ReadByte();
                byte[] data = buf.ReadToken();
                switch (type)
                {
                    // A text element holds one leading byte and then the text token, which
                    // Emoji.Parse turns into a string.
                    case 0x01://Text
                        ByteBuffer b = new ByteBuffer(data);
                        b.ReadByte();
                        byte[] t0x01 = b.ReadToken();
                        string t = Emoji.Parse(t0x01);
                        s.Append(t);
                        break;
                    // Only the fourth byte is used, as the face number; the bytes around it are
                    // skipped.
                    case 0x02://Emoji
                        ByteBuffer emoji = new ByteBuffer(data);
                        emoji.ReadBytes(3);
                        s.AppendFormat("[face{0}]", emoji.ReadByte());
                        emoji.ReadBytes(5);
                        break;
                    // Types 0x03 to 0x05 are read and dropped.
                    case 0x03://ImageMD5 这是好友图片消息属性
                        break;
                    case 0x04:
                        break;
                    case 0x05:
                        break;
                    case 0x06://Image
                        {
                            // Image data is nested type and token pairs: 0x02 the uid, 0x03 the
                            // size and 0x04 the uri. A 0x03 token shorter than four bytes makes
                            // BitConverter throw, which nothing in this method catches.
                            ByteBuffer buffer = new ByteBuffer(data);
                            string filename = null;
                            string uid = null;
                            int size = 0;
                            string uri = null;
                            while (buffer.HasRemaining)
                            {
                                byte type2 = buffer.ReadByte();
                                byte[] data2 = buffer.ReadToken();
                                switch (type2)
                                {
                                    case 0x02:
                                        uid = Encoding.UTF8.GetString(data2);
                                        break;
                                    case 0x03:
                                        size = BitConverter.ToInt32(data2, 0);
                                        break;
                                    case 0x04:
                                        uri = Encoding.UTF8.GetString(data2);
                                        break;
                                }
                            }
                            // The uri text is written into a temp file named by uid, and the tag
                            // holds only the uid; a uid that would resolve outside the temp
                            // directory is logged as bad data instead.
                            if (!string.IsNullOrWhiteSpace(uid) && !string.IsNullOrWhiteSpace(uri) && QQClient.IsPathInDirectory(Path.GetTempPath(), Path.Combine(Path.GetTempPath(), uid)))
                            {
                                string fileName = Path.Combine(Path.GetTempPath(), uid);
                                File.WriteAllText(fileName, uri);
                                s.AppendFormat("[图片={0}/]", uid);
                            }
                            else
                                QQLog.Write("错误图片数据：{0}", data.ToHex(separator: "{0} "));
                        }
                        break;
                    case 0x0A://Voice, as x0388InPacket writes it: 0x02 the file name, 0xFF its token
                        {
                            ByteBuffer buffer = new ByteBuffer(data);
                            string filename = null;
                            byte[] token = null;
                            while (buffer.HasRemaining)
                            {
                                byte type2 = buffer.ReadByte();
                                byte[] data2 = buffer.ReadToken();
                                if (type2 == 0x02) filename = Encoding.UTF8.GetString(data2);
                                else if (type2 == 0xFF) token = data2;
                            }
                            // The file receives the raw token bytes and is named by the sender's
                            // file name, under the same temp directory check as images.
                            string fullPath = string.IsNullOrWhiteSpace(filename) ? null : Path.Combine(Path.GetTempPath(), filename);
                            if (fullPath != null && token != null && QQClient.IsPathInDirectory(Path.GetTempPath(), fullPath))
                            {
                                File.WriteAllBytes(fullPath, token);
                                s.AppendFormat("[声音={0}/]", filename);
                            }
                            else
                                QQLog.Write("错误声音数据：{0}", data.ToHex(separator: "{0} "));
                        }
                        break;
                    // A property element ends the call with the text gathered so far, so elements
                    // after it are not read.
                    case 0x14://Property
                        ByteBuffer bufp = new ByteBuffer(data);

                        while (bufp.HasRemaining)
                        {
                            byte type1 = bufp.ReadByte();
                            byte[] data1 = bufp.ReadToken();
                            switch (type1)
                            {
                                case 0x01://Rich
                                    ByteBuffer rich = new ByteBuffer(data1);
                                    // The first byte says whether the rest is zlib compressed;
                                    // otherwise it is taken as UTF-8.
                                    bool unCompress = rich.ReadBool();
                                    byte[] richContent = rich.ReadRemaining();
                                    string text = unCompress ? Ionic.Zlib.ZlibStream.UncompressString(richContent) : Encoding.UTF8.GetString(richContent);
                                    // Forwarded chat records arrive as XML naming a resource id;
                                    // only then is the long message fetched, and otherwise the
                                    // text is used as it is.
                                    if (!string.IsNullOrWhiteSpace(text) && text.StartsWith("<?xml") && text.Contains("viewMultiMsg"))
                                    {
                                        var match = Regex.Match(text, "m_resid=\"([^\"]+)\"");
                                        if (match.Success)
                                        {
                                            var head = new Head()
                                            {
                                                head_type = 4,
                                                msg_httpconn_head = new HttpConnHead(),
                                                msg_login_sig = new LoginSig()
                                            };

                                            head.msg_httpconn_head.uin = client.User.QQ;
                                            head.msg_httpconn_head.command = 0x06FF;
                                            head.msg_httpconn_head.sub_command = 0x050D;
                                            // The shared HTTPCONNIndex is stepped for every
                                            // download request.
                                            head.msg_httpconn_head.seq = Util.HTTPCONNIndex++;
                                            head.msg_httpconn_head.version = 5563;
                                            head.msg_httpconn_head.client_type = 0x00010101;
                                            head.msg_httpconn_head.pub_no = 0x68A1;
                                            head.msg_httpconn_head.flag = 1;
                                            head.msg_httpconn_head.key = client.User.HttpConnToken;

                                            head.msg_httpconn_head.msg_oidbhead = new TransOidbHead();
                                            head.msg_login_sig.type = 1;
                                            // The login signature is the skey cookie held by the
                                            // client's user.
                                            head.msg_login_sig.sig = Encoding.UTF8.GetBytes(client.User.Cookie0x1d["skey"]);
                                            var headbuf = Util.PBSerialize(head);

                                            var req = new LongMsg.LongMsgReqBody()
                                            {
                                                rpt_msg_down_req = new List<LongMsg.MsgDownReq>()
                                            };
                                            var down = new LongMsg.MsgDownReq();
                                            down.msg_resid = Encoding.UTF8.GetBytes(match.Groups[1].Value);
                                            down.msg_type = 3;
                                            req.rpt_msg_down_req.Add(down);

                                            // The request body is encrypted with HttpConnKey, and
                                            // the same key decrypts the reply below.
                                            var reqdata = new Crypter().Encrypt(Util.PBSerialize(req), client.User.HttpConnKey);
                                            var sendbuf = new ByteBuffer();
                                            // Frame: 0x28, head length, body length, head, body,
                                            // then 0x29; the reply is read with the same layout.
                                            sendbuf.wb(0x28);
                                            sendbuf.Write((uint)headbuf.Length);
                                            sendbuf.Write((uint)reqdata.Length);
                                            sendbuf.Write(headbuf);
                                            sendbuf.Write(reqdata);
                                            sendbuf.wb(0x29);

                                            byte[] responeData = null;

                                            var sendData = sendbuf.ToArray();


                                            // Each httpconn address is tried in turn and the loop
                                            // stops at the first non-null reply; errors are logged
                                            // and the next address is tried.
                                            foreach (var ip in client.User.httpconnIP)
                                            {
                                                try
                                                {
                                                    string httpurl = $"http://{ip.Address}/cgi-bin/httpconn";
                                                    using (HttpWebClient http = new HttpWebClient()) //HttpWebClient
                                                    {
                                                        http.Headers.Add("Accept", "*/*");
                                                        http.Headers.Add("User-Agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1)");
                                                        http.Headers.Add("Accept-Encoding", "gzip, deflate");
                                                        http.Headers.Add("Cache-Control", "no-cache");
                                                        http.Headers.Add("Content-Type", "application/octet-stream");

                                                        responeData = http.UploadData(httpurl, sendData);
                                                        if (responeData != null)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    QQLog.Error("长消息下载失败", ex);
                                                }
                                            }

                                            // With no server answering, the message keeps its XML text.
                                            if (responeData != null)
                                            {
                                                var respbuf = new ByteBuffer(responeData);
                                                // Skips the start byte and the reply head, then
                                                // decrypts only the body.
                                                respbuf.ReadByte();
                                                var headLength = respbuf.ReadUInt32();
                                                var bodyLength = respbuf.ReadUInt32();
                                                respbuf.ReadBytes(headLength);
                                                var respData = respbuf.ReadBytes(bodyLength);
                                                var dresult = new Crypter().Decrypt(respData, client.User.HttpConnKey);
                                                var resp = Util.PBDeserialize<LongMsg.LongMsgRspBody>(dresult);
                                                var down1 = resp.rpt_msg_down_rsp[0];
                                                // On result 0 the content is decompressed and parsed
                                                // as a multi-message transmit, and the text of its
                                                // first message replaces the XML.
                                                if (down1.result == 0)
                                                {
                                                    var blist = Util.Decompress(down1.msg_content);
                                                    var doc = Util.PBDeserialize<msg_transmit.PbMultiMsgTransmit>(blist);
                                                    text = doc.msg[0].ToString();
                                                }
                                            }
                                        }
                                    }
                                    // The original XML is appended when no resource id was found,
                                    // the download failed or the result was nonzero.
                                    s.Append(text);
                                    break;
                                // Subtype 0x02 is read and dropped.
                                case 0x02://?? Fixed  -- none
                                    break;
                            }
                        }
                        return s.ToString();
                    // Rich elements are nested pairs; only subtype 0x01 is decoded.
                    case 0x19:
                        ByteBuffer br = new ByteBuffer(data);
                        while (br.HasRemaining)
                        {
                            byte type1 = br.ReadByte();
                            byte[] data1 = br.ReadToken();
                            switch (type1)
                            {
                                case 0x01://Face2
                                    try
                                    {
                                        // A plain face is tried first; a failed or empty parse
                                        // falls through to the rich message parse below.
                                        ClusterIM.pb19_face face = Util.PBDeserialize<ClusterIM.pb19_face>(data1);
                                        if (face != null && face.Face != null)
                                        {
                                            s.Append(string.Format("[face{0}]", face.Face.Info.Id));
                                            // continue moves to the next nested pair of the 0x19
                                            // element, not to the outer loop.
                                            continue;
                                        }
                                    }
                                    catch { }

                                    try
                                    {
                                        var temp = ProtoBuf.Serializer.Deserialize<ClusterIM.RichMessage>(new MemoryStream(data1));
                                        if (temp != null)
                                        {
                                            if (temp.RedBag != null && temp.RedBag._1 != null && temp.RedBag._1._2 != null)
                                            {
                                                // The part after the last "=" in the pay URL becomes
                                                // the Id, and the fee text loses its "元" suffix
                                                // before parsing.
                                                var pay = temp.RedBag._1._2;
                                                var parms = pay.Url.Split('=');
                                                var id = parms[parms.Length - 1];
                                                QQPayEventArgs qpay = new QQPayEventArgs
                                                {
                                                    Result = temp.RedBag._1._2.Index,
                                                    Fee = decimal.Parse(pay.Fee.Replace("元", "")),
                                                    Id = id,
                                                    Intro = pay.Intro,
                                                    QQ = temp.RedBag._1.QQ
                                                };

                                                // After raising the pay event the method returns an
                                                // empty string, dropping any text decoded before.
                                                client.OnQQPay(client, qpay);
                                                return string.Empty;
                                            }
                                            if (temp.Video != null)
                                            {
                                                var get = new x03faOutPacket.GetVideo()
                                                {
                                                    Request = new x03faOutPacket.GetVideoRequest()
                                                    {
                                                        Category = 0,
                                                        QQ = Sender,
                                                        RobotQQ = client.User.QQ,
                                                        token = temp.Video._1,
                                                        md5 = temp.Video.video_md5
                                                    }
                                                };
                                                // The temp file named after the video MD5 in hex
                                                // receives the serialized GetVideo request, and the
                                                // tag carries that file name.
                                                var dat = Util.PBSerialize(get);

                                                var filename = Util.ToHex(temp.Video.video_md5, "", "{0}") + ".mp4";
                                                var filepath = Path.Combine(Path.GetTempPath(), filename);
                                                File.WriteAllBytes(filepath, dat);

                                                s.AppendFormat("[视频={0}/]", filename);
                                                return s.ToString();
                                            }
                                            if (temp.RedBag !=null && temp.RedBag._1 != null)
                                            {
                                                // A red bag is recorded on the instance and decoding
                                                // goes on; Id drops the first seven characters of
                                                // its field, and a shorter value throws into the
                                                // catch below.
                                                redbag = new RedBagEventArgs()//实例化红包类A
                                                {
                                                    ExternalId = 0,
                                                    QQ = Sender, //红包发送者QQ号
                                                    Id = temp.RedBag._1._3._14.Substring(7),
                                                    Memo = temp.RedBag._1._3.memo,
                                                    key1 = temp.RedBag._1._17._3,
                                                    pc_authkey = temp.RedBag._1._17._2,
                                                    key2 = temp.RedBag._1._18
                                                };
                                                // The type is "口令红包" when the text decoded so far
                                                // contains "口令".
                                                redbag.Type = s.ToString().Contains("口令") ? "口令红包" : "普通红包";

                                            }
                                            if (temp.Data !=null&&temp.Data._1!=null)
                                            {
                                                // Same layout as rich properties: a leading flag
                                                // byte picks zlib decompression or raw bytes, and
                                                // the UTF-8 result ends the call.
                                                var xml = new ByteBuffer(temp.Data._1);
                                                byte[] body =null;
                                                if(xml.ReadBool()) 
                                                    body = Ionic.Zlib.ZlibStream.UncompressBuffer(xml.ReadRemaining());
                                                else 
                                                    body = xml.ReadRemaining();       //未压缩的xml数据
                                                s.Append(Encoding.UTF8.GetString(body));
                                                return s.ToString();
                                            }
                                            if (temp.Pic !=null&&temp.Pic._2 !=null &&temp.Pic._2._2 !=null)
                                            {
                                                // A flash picture returns only its tag, built from
                                                // the sender and the picture guid; earlier text is
                                                // dropped.
                                                string url = $"http://c2cpicdw.qpic.cn/offpic_new/{Sender}/{temp.Pic._2._2.guid}/0";
                                                return string.Format("[闪照={0}/]", url);

                                            }
                                        }   
                                    }
                                    catch(Exception ex)
                                    {
                                        // Parse or field errors are logged with the whole 0x19
                                        // token in hex and decoding goes on with the next pair.
                                        QQLog.Error(ex, "qqpay:{0}", data.ToHex(separator: "{0} "));
                                    }
                                    break;
                            }
                        }
                        break;
                }
            }
            // Reached when every token has been read without an early return.
            return s.ToString();
        }
    }
}
