/*
 * Defines the data shapes for wallet, transfer and withdrawal exchanges, in two styles. The first
 * style is plain classes of string properties with lower_snake names and no serializer attributes,
 * so any name-based binder fills them and renaming a property breaks that binding. The second
 * style is protobuf-net contracts, where only the ProtoMember numbers matter on the wire. The
 * grab, detail and send requests share one envelope: user at field 1, client info at 2, an
 * operation body at 3 and signature bytes at 101. The replies mirror it with retcode, retmsg, a
 * body and the same sign field. The ToString overrides walk down the nested reply types to build a
 * readable text dump.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using ProtoBuf;
using Robot;
using Robot.Framework;
using Robot.Framework.Utils;

namespace Robot.Framework.Entities
{
    /// <summary>
    /// 自动生成类JSONQwallet
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class JSONQwallet
    {
        /// <summary>
        /// Every member of this class is a string, so a numeric code such as retcode is compared as
        /// text, for example "0" rather than 0, and an absent key leaves the property null rather
        /// than zero.
        /// </summary>
        public string retcode
        {
            get;
            set;
        }
        public string retmsg
        {
            get;
            set;
        }
        public string trans_seq
        {
            get;
            set;
        }
        /// <summary>
        /// skey and skey_expire are kept as two independent strings; nothing here converts or
        /// checks the expiry, so any age test must parse it first.
        /// </summary>
        public string skey
        {
            get;
            set;
        }
        public string skey_expire
        {
            get;
            set;
        }
        public string time_stamp
        {
            get;
            set;
        }
        /// <summary>
        /// Balance stays text; parse it before any arithmetic, and expect null when the reply
        /// omitted it.
        /// </summary>
        public string balance
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 自动生成类JSONBalance
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class JSONBalance
    {
        ///<summary>
        /// retcode
        ///</summary>
        public string retcode
        {
            get;
            set;
        }
        ///<summary>
        /// retmsg
        ///</summary>
        public string retmsg
        {
            get;
            set;
        }
        ///<summary>
        /// 商户号
        ///</summary>
        public string bargainor_id
        {
            get;
            set;
        }
        ///<summary>
        /// 回调URL
        ///</summary>
        public string callback_url
        {
            get;
            set;
        }
        /// <summary>
        /// pay_flag has no documented values here; like the rest of the class it is passed through
        /// untouched as a string.
        /// </summary>
        public string pay_flag
        {
            get;
            set;
        }
        ///<summary>
        /// 支付成功的时间，格式：
        ///YYYYMMddHHmmss
        ///</summary>
        public string pay_time
        {
            get;
            set;
        }
        /// <summary>
        /// real_fee is text with no unit recorded on the class, unlike the per_limit comment on
        /// JSONDrawBank, which states fen.
        /// </summary>
        public string real_fee
        {
            get;
            set;
        }
        ///<summary>
        /// 订单号
        ///</summary>
        public string sp_billno
        {
            get;
            set;
        }
        ///<summary>
        /// sp_data
        ///</summary>
        public string sp_data
        {
            get;
            set;
        }
        ///<summary>
        /// 交易单号
        ///</summary>
        public string transaction_id
        {
            get;
            set;
        }
        ///<summary>
        /// send_flag
        ///</summary>
        public string send_flag
        {
            get;
            set;
        }
        ///<summary>
        /// 手机号码
        ///</summary>
        public string mobile
        {
            get;
            set;
        }
        /// <summary>
        /// Same name and type as skey on JSONQwallet and JSONGate, so a value read from one of
        /// these replies fits the others without conversion.
        /// </summary>
        public string skey
        {
            get;
            set;
        }
        ///<summary>
        /// trans_seq
        ///</summary>
        public string trans_seq
        {
            get;
            set;
        }
        ///<summary>
        /// 支付银行
        ///</summary>
        public string bank_type
        {
            get;
            set;
        }
        ///<summary>
        /// Token
        ///</summary>
        public string token_id
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 自动生成类JSONPayConfirm
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class JSONPayConfirm
    {
        /// <summary>
        /// Seven undocumented strings; send_uin is text here, while the protobuf replies below hold
        /// sender numbers as UInt32, so moving a value between them needs parsing.
        /// </summary>
        public string retcode
        {
            get;
            set;
        }
        public string retmsg
        {
            get;
            set;
        }
        public string send_listid
        {
            get;
            set;
        }
        public string send_uin
        {
            get;
            set;
        }
        public string send_name
        {
            get;
            set;
        }
        /// <summary>
        /// state is free text; no set of allowed values is enforced by this class.
        /// </summary>
        public string state
        {
            get;
            set;
        }
        public string bus_type
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 自动生成类JSONDrawDesc
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class JSONDrawDesc
    {
        ///<summary>
        /// end_text
        ///</summary>
        public string end_text
        {
            get;
            set;
        }
        ///<summary>
        /// end_time
        ///</summary>
        public string end_time
        {
            get;
            set;
        }
        ///<summary>
        /// process_text
        ///</summary>
        public string process_text
        {
            get;
            set;
        }
        ///<summary>
        /// process_time
        ///</summary>
        public string process_time
        {
            get;
            set;
        }
        ///<summary>
        /// start_text
        ///</summary>
        public string start_text
        {
            get;
            set;
        }
        ///<summary>
        /// start_time
        ///</summary>
        public string start_time
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 自动生成类JSONDrawResult
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class JSONDrawResult
    {
        ///<summary>
        /// 返回码
        ///</summary>
        public string retcode
        {
            get;
            set;
        }
        ///<summary>
        /// 返回描述
        ///</summary>
        public string retmsg
        {
            get;
            set;
        }
        /// <summary>
        /// Nested object typed as JSONDrawDesc; it stays null when the reply has no such key, so
        /// check it before reading its start, process or end texts.
        /// </summary>
        public JSONDrawDesc draw_succ_desc
        {
            get;
            set;
        }
        ///<summary>
        /// 金额
        ///</summary>
        public string amount
        {
            get;
            set;
        }
        ///<summary>
        /// 余额
        ///</summary>
        public string balance
        {
            get;
            set;
        }
        ///<summary>
        /// 手续费
        ///</summary>
        public string charge_fee
        {
            get;
            set;
        }
        ///<summary>
        /// 单号
        ///</summary>
        public string draw_id
        {
            get;
            set;
        }
        ///<summary>
        /// 交易号
        ///</summary>
        public string transaction_id
        {
            get;
            set;
        }
    }

    #region 支付、提现
    /// <summary>
    /// 自动生成类PbCgi
    /// </summary>
    [ProtoContract]
    public class PbCgi
    {
        /// <summary>
        /// Two opaque byte fields at tags 1 and 2; protobuf-net writes nothing for a null array, so
        /// an unset blob is simply absent from the encoded message.
        /// </summary>
        [ProtoMember(1)]
        public Byte[] FirstBlob
        {
            get;
            set;
        }
        [ProtoMember(2)]
        public Byte[] SecondBlob
        {
            get;
            set;
        }
    }

    /// <summary>
    /// User header placed at field 1 of the grab, detail and send request envelopes.
    /// </summary>
    [ProtoContract]
    public class pbUser
    {
        [ProtoMember(1)]
        public UInt32 QQ { get; set; }
        [ProtoMember(2)]
        public Byte ClientType { get; set; }
        [ProtoMember(3)]
        public String tenpay_cookie { get; set; }

        /// <summary>
        /// protobuf-net calls this parameterless constructor before reading, so ClientType starts
        /// as 0x0A and keeps that value when an incoming message has no field 2. Because 0x0A is
        /// not the type's default of 0, the value is written when encoding.
        /// </summary>
        public pbUser()
        {
            ClientType = 0x0A;
        }
    }

    /// <summary>
    /// Client description at field 2 of each request; tags 6, 8 and 10 are not mapped, so such
    /// fields are neither written nor read by this type.
    /// </summary>
    [ProtoContract]
    public class pbInfo
    {
        [ProtoMember(1)]
        public string QQVersion { get; set; }
        [ProtoMember(2)]
        public Int32 Platform { get; set; }
        [ProtoMember(3)]
        public Int32 SubVersion { get; set; }
        [ProtoMember(4)]
        public String OsName { get; set; }
        [ProtoMember(5)]
        public String DeviceModel { get; set; }
        [ProtoMember(7)]
        public String Locale { get; set; }
        [ProtoMember(9)]
        public String DeviceId { get; set; }
        /// <summary>
        /// IsRequired makes protobuf-net write Channel even when it is 0. The other Int32 members
        /// here are left out of the encoding when they hold 0.
        /// </summary>
        [ProtoMember(11, IsRequired = true)]
        public Int32 Channel { get; set; }
    }

    /// <summary>
    /// Grab request envelope; sign at tag 101 is carried as given, and nothing in this class
    /// computes or checks it.
    /// </summary>
    [ProtoContract]
    public class pbGrabReq
    {
        [ProtoMember(1)]
        public pbUser User { get; set; }
        [ProtoMember(2)]
        public pbInfo Info { get; set; }
        [ProtoMember(3)]
        public PbGrabReqBody Body { get; set; }
        [ProtoMember(101)]
        public Byte[] sign { get; set; }
    }

    /// <summary>
    /// Body of a grab request; tags 3, 5 and 8 are unused, and the two string keys sit at 1 and 9.
    /// </summary>
    [ProtoContract]
    public class PbGrabReqBody
    {
        [ProtoMember(1)]
        public String key1 { get; set; }
        [ProtoMember(2)]
        public Byte[] pc_authkey { get; set; }
        [ProtoMember(4)]
        public String NickName { get; set; }
        [ProtoMember(6)]
        public uint ExternalId { get; set; }
        [ProtoMember(7)]
        public Int32 RedBagType { get; set; }
        [ProtoMember(9)]
        public String key2 { get; set; }
       
        /// <summary>
        /// Required so that tag 10 is written even at the 0 the constructor sets; without
        /// IsRequired, a zero Version would be dropped from the bytes.
        /// </summary>
        [ProtoMember(10, IsRequired = true)]
        public int Version { get; set; }

        public PbGrabReqBody()
        {
            Version = 0;
        }
    }

    /// <summary>
    /// Same envelope layout as pbGrabReq; only the body type at field 3 differs.
    /// </summary>
    [ProtoContract]
    public class pbDetailReq
    {
        [ProtoMember(1)]
        public pbUser User { get; set; }
        [ProtoMember(2)]
        public pbInfo Info { get; set; }
        [ProtoMember(3)]
        public PbDetailReqBody Body { get; set; }
        [ProtoMember(101)]
        public Byte[] sign { get; set; }
    }

    /// <summary>
    /// Shares tags 1, 2, 6 and 7 with PbGrabReqBody, and adds offset at 8 and count at 9.
    /// </summary>
    [ProtoContract]
    public class PbDetailReqBody
    {
        [ProtoMember(1)]
        public String key1 { get; set; }
        [ProtoMember(2)]
        public Byte[] pc_authkey { get; set; }
        [ProtoMember(6)]
        public UInt32 ExternalId { get; set; }
        [ProtoMember(7)]
        public Int32 RedBagType { get; set; }
        /// <summary>
        /// Required so that an offset of 0 is still sent; count at tag 9 is not required and
        /// disappears from the bytes when it is 0.
        /// </summary>
        [ProtoMember(8,IsRequired = true)]
        public Int32 offset { get; set; }
        [ProtoMember(9)]
        public Int32 count { get; set; }
    }

    /// <summary>
    /// Reply to a grab request: numeric retcode and text retmsg at 1 and 2, the body at 3 and sign
    /// at 101.
    /// </summary>
    [ProtoContract]
    public class pbGrabResp
    {
        [ProtoMember(1)]
        public Int32 retcode { get; set; }
        [ProtoMember(2)]
        public String retmsg { get; set; }
        [ProtoMember(3)]
        public PbGrabRespBody resp { get; set; }
        [ProtoMember(101)]
        public Byte[] sign { get; set; }

        /// <summary>
        /// Puts code and message on the first line and the body after a CRLF; a null resp formats
        /// as empty text, because String.Format treats null arguments that way, so a failed reply
        /// still prints.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}/{1}\r\n{2}", retcode, retmsg, resp);
        }
    }

    [ProtoContract]
    public class PbGrabRespBody
    {
        [ProtoMember(1)]
        public Int32 ResultCode { get; set; }
        [ProtoMember(2)]
        public pbGrabResp_3_2 send_object { get; set; }
        [ProtoMember(3)]
        public pbRedBagMember self_object { get; set; }
        /// <summary>
        /// Repeated field 4 read into an array; it stays null when no entries arrive, which
        /// ToString guards against.
        /// </summary>
        [ProtoMember(4)]
        public pbRedBagMember[] recv_array { get; set; }

        /// <summary>
        /// Builds the receiver list first, then places the sender summary, the self_object entry
        /// under the 运气王 heading and the list, in that order. For example, two receivers give two
        /// CRLF-ended lines in the last section; a null send_object or self_object prints as an
        /// empty line.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            if (recv_array != null)
            {
                // ToList copies the array so List.ForEach can run; every entry must be non-null,
                // since ToString is called on each one.
                recv_array.ToList().ForEach(t => sb.AppendLine(t.ToString()));
            }

            return String.Format("{0}\r\n运气王：\r\n{1}\r\n领取列表\r\n{2}",
                                 send_object,
                                 self_object,
                                 sb.ToString());
        }
    }

    /// <summary>
    /// Sender summary held at field 2 of PbGrabRespBody; tags 1, 10 and 12 to 14 are not mapped and
    /// are dropped when reading.
    /// </summary>
    [ProtoContract]
    public class pbGrabResp_3_2
    {
        [ProtoMember(2)]
        public UInt32 send_uin { get; set; }
        [ProtoMember(3)]
        public String send_name { get; set; }
        [ProtoMember(4)]
        public String wishing { get; set; }
        [ProtoMember(5)]
        public Int32 total_num { get; set; }
        [ProtoMember(6)]
        public Int32 total_amount { get; set; }
        [ProtoMember(7)]
        public Int32 Flag7 { get; set; }
        [ProtoMember(8)]
        public Int32 Flag8 { get; set; }
        [ProtoMember(9)]
        public Int32 Flag9 { get; set; }
        [ProtoMember(11)]
        public Int32 invalid_time { get; set; }
        [ProtoMember(15)]
        public Int32 status { get; set; }
        [ProtoMember(16)]
        public Int32 recv_num { get; set; }
        [ProtoMember(17)]
        public Int32 recv_amount { get; set; }
        /// <summary>
        /// Declared Int64 while send_uin and pbRedBagMember.QQ are UInt32, so comparing the lucky
        /// receiver with a member needs a widening conversion.
        /// </summary>
        [ProtoMember(18)]
        public Int64 lucky_uin { get; set; }

        /// <summary>
        /// Joins nine values with slashes, appending the counts and 分 units and converting
        /// invalid_time through Util.GetDateTime. Example: total_num 5, total_amount 1000, recv_num
        /// 2 and recv_amount 300 show as …/5个/1000分/…/已领取：2个/300分.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}/{1}/{2}/{3}个/{4}分/{5}/运气王{6}/已领取：{7}个/{8}分",
                    send_uin,
                    send_name,
                    wishing,
                    total_num,
                    total_amount,
                    Util.GetDateTime(invalid_time),
                    lucky_uin,
                    recv_num,
                    recv_amount);
        }
    }

    /// <summary>
    /// One receiver entry in recv_array, or the single self_object; tag 1 is not mapped.
    /// </summary>
    [ProtoContract]
    public class pbRedBagMember
    {
        [ProtoMember(2)]
        public UInt32 QQ { get; set; }
        [ProtoMember(3)]
        public String NickName { get; set; }
        [ProtoMember(4)]
        public Int32 Amount { get; set; }
        [ProtoMember(5)]
        public Int32 Time { get; set; }

        /// <summary>
        /// Example: QQ 10001, NickName "a" and Amount 88 print as 10001/a/88/ followed by what
        /// Util.GetDateTime returns for Time.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}/{1}/{2}/{3}", QQ, NickName, Amount, Util.GetDateTime(Time));
        }
    }
    /// <summary>
    /// 自动生成类JSONTransactionResp
    /// </summary>
    public class JSONTransactionResp
    {
        ///<summary>
        /// 返回码:0|0
        ///</summary>
        public string retcode
        {
            get;
            set;
        }
        ///<summary>
        /// 返回说明
        ///</summary>
        public string retmsg
        {
            get;
            set;
        }
        ///<summary>
        /// 交易Token
        ///</summary>
        public string token_id
        {
            get;
            set;
        }
        ///<summary>
        /// 交易单号
        ///</summary>
        public string transaction_id
        {
            get;
            set;
        }
        ///<summary>
        /// 支付失败时返回的信息编码
        ///</summary>
        public string attach
        {
            get;
            set;
        }
        ///<summary>
        /// 支付返回码：支付失败时此值对应的错误信息，
        ///1 表示暂时不接受支付
        ///1000表示需要用户输入奖章验证码才能通过
        ///</summary>
        public string exec_code
        {
            get;
            set;
        }
        ///<summary>
        /// 是否需要强制校验奖章码：0：当返回此字段时，
        ///必须使用校验奖章码接口提供的token_ID和奖章
        ///码进行奖章支付的二次验证
        ///</summary>
        public string is_confirm
        {
            get;
            set;
        }
    }
    /// <summary>
    /// 自动生成类pbSendRBReq
    /// </summary>
    [ProtoContract]
    public class pbSendRBReq
    {
        ///<summary>
        /// pbUser 类型
        ///</summary>
        [ProtoMember(1)]
        public pbUser _1
        {
            get;
            set;
        }
        ///<summary>
        /// pbInfo 类型
        ///</summary>
        [ProtoMember(2)]
        public pbInfo _2
        {
            get;
            set;
        }
        ///<summary>
        /// PbSendRBReqBody 类型
        ///</summary>
        [ProtoMember(3)]
        public PbSendRBReqBody _3
        {
            get;
            set;
        }
        ///<summary>
        /// 签名信息
        ///</summary>
        [ProtoMember(101)]
        public Byte[] sign
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 自动生成类PbSendRBReqBody
    /// </summary>
    [ProtoContract]
    public class PbSendRBReqBody
    {
        ///<summary>
        /// 人数
        ///</summary>
        [ProtoMember(1)]
        public Int32 Count
        {
            get;
            set;
        }
        ///<summary>
        /// 金额（分）
        ///</summary>
        [ProtoMember(2)]
        public Int32 TotalAmount
        {
            get;
            set;
        }
        ///<summary>
        /// 发给谁
        ///</summary>
        [ProtoMember(3)]
        public UInt32 ReceiveUin
        {
            get;
            set;
        }
        ///<summary>
        /// 0:群红包,1:专属红包
        ///</summary>
        [ProtoMember(4)]
        public Int32 ReceiveType
        {
            get;
            set;
        }
        ///<summary>
        /// token 3遍都不一样
        ///</summary>
        [ProtoMember(5, IsRequired = true)]
        public String ChannelCode
        {
            get;
            set;
        }
        ///<summary>
        /// 本地时间
        ///</summary>
        [ProtoMember(6)]
        public Int32 Mode
        {
            get;
            set;
        }
        ///<summary>
        /// 一个递增变量 1
        ///</summary>
        [ProtoMember(7)]
        public Int32 Style
        {
            get;
            set;
        }
        ///<summary>
        /// 昵称
        ///</summary>
        [ProtoMember(8)]
        public String NickName
        {
            get;
            set;
        }
        ///<summary>
        /// 红包类型 1:广告
        ///</summary>
       
        [ProtoMember(10, IsRequired = true)]
        public int ProtocolVersion
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Reply to a send request, with the same retcode, retmsg, body and sign tags as pbGrabResp.
    /// </summary>
    [ProtoContract]
    public class pbSendRBResp
    {
        [ProtoMember(1)]
        public Int32 retcode { get; set; }
        [ProtoMember(2)]
        public String retmsg { get; set; }
        [ProtoMember(3)]
        public PbSendRBRespBody resp { get; set; }
        [ProtoMember(101)]
        public Byte[] sign { get; set; }

        /// <summary>
        /// Same layout as pbGrabResp.ToString; a null resp prints as an empty second line.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}/{1}\r\n{2}", retcode, retmsg, resp);
        }
    }

    /// <summary>
    /// qr_bytes and size are read as separate fields; nothing here checks that size matches the
    /// array length.
    /// </summary>
    [ProtoContract]
    public class PbSendRBRespBody
    {
        [ProtoMember(1)]
        public Byte[] qr_bytes { get; set; }
        [ProtoMember(2)]
        public Int32 size { get; set; }
        [ProtoMember(3)]
        public String key { get; set; }
    }

    /// <summary>
    /// Detail at tag 6 wraps pbSendRBReq_3_5_6, whose Leaf at tag 6 wraps a type with no members,
    /// so the deepest level carries no fields of its own.
    /// </summary>
    [ProtoContract()]
    public class pbSendRBReq_3_5
    {
        [ProtoMember(6, IsRequired = true)]
        public pbSendRBReq_3_5_6 Detail
        {
            get;
            set;
        }
    }

    [ProtoContract()]
    public class pbSendRBReq_3_5_6
    {
        [ProtoMember(6, IsRequired = true)]
        public pbSendRBReq_3_5_6_6 Leaf
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Having no members, this encodes as an empty message and discards any fields it is asked to
    /// read.
    /// </summary>
    [ProtoContract()]
    public class pbSendRBReq_3_5_6_6
    {
    }
    /// <summary>
    /// 自动生成类JSONConfirm
    /// </summary>
    public class JSONConfirm
    {
        ///<summary>
        /// 返回码
        ///</summary>
        public string retcode
        {
            get;
            set;
        }
        ///<summary>
        /// 业务提示信息
        ///</summary>
        public string retmsg
        {
            get;
            set;
        }
        ///<summary>
        /// Token
        ///</summary>
        public string token_id
        {
            get;
            set;
        }
        ///<summary>
        /// 营销渠道
        ///</summary>
        public string channel
        {
            get;
            set;
        }
        ///<summary>
        /// 0=面对面转帐红包，1=当面给红包
        ///</summary>
        public string recv_type
        {
            get;
            set;
        }
        ///<summary>
        /// 收红包者的QQ号
        ///</summary>
        public string recv_uin
        {
            get;
            set;
        }
        ///<summary>
        /// 标识红包ID  拿红包里的wishing拿这个去接口
        ///</summary>
        public string sesion_token
        {
            get;
            set;
        }
        ///<summary>
        /// 祝福语（发红包上的字。）
        ///</summary>
        public string wishing
        {
            get;
            set;
        }
        ///<summary>
        /// 红包总金额
        ///</summary>
        public string total_amount
        {
            get;
            set;
        }
    }
    /// <summary>
    /// 自动生成类JSONPackResp
    /// </summary>
    public class JSONPackResp
    {
        ///<summary>
        /// 返回码
        ///</summary>
        public string retcode
        {
            get;
            set;
        }
        ///<summary>
        /// 返回说明
        ///</summary>
        public string retmsg
        {
            get;
            set;
        }
        ///<summary>
        /// 是否强制校验奖章码:0：否，1：是
        /// 当为1时，
        /// 必须使用token_id和奖章码调用钱包奖章验证码发送接口
        ///</summary>
        public string is_confirm
        {
            get;
            set;
        }
        ///<summary>
        /// 发包接口 token_ID
        ///</summary>
        public string token_id
        {
            get;
            set;
        }
    }


    #endregion
    #region 提现

    /// <summary>
    /// Mostly strings plus bind_banks, an array of JSONBank that stays null when the reply has
    /// none.
    /// </summary>
    public class JSONGate
    {
        public string retcode { get; set; }
        public string retmsg { get; set; }
        public string trans_seq { get; set; }
        public string skey { get; set; }
        public string transaction_id { get; set; }
        public string total_fee { get; set; }
        public string real_fee { get; set; }
        public JSONBank[] bind_banks { get; set; }
    }

    /// <summary>
    /// Only a code and a message, for replies that carry no other data.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class JSONShare
    {
        public string retcode { get; set; }
        public string retmsg { get; set; }
    }

    /// <summary>
    /// One bound card; every field, including card_tail and draw_flag, is text and must be parsed
    /// before use as a number or flag.
    /// </summary>
    public class JSONBank
    {
        public string bank_name { get; set; }
        public string bank_type { get; set; }
        public string bind_serial { get; set; }
        public string card_tail { get; set; }
        public string disable_comment { get; set; }
        public string draw_desc { get; set; }
        public string draw_flag { get; set; }
        public string image_id { get; set; }
        public string tel_number { get; set; }
        public string time_channel { get; set; }
    }

    /// <summary>
    /// Account figures nested under JSONDrawBank.account; balance, can_fetch and the quota fields
    /// are strings, so compare them only after parsing.
    /// </summary>
    public class JSONAccount
    {
        public string balance { get; set; }
        public string can_fetch { get; set; }
        public string free_quota { get; set; }
        public string freeze { get; set; }
        public string min_charge_fee { get; set; }
        public string pass_flag { get; set; }
        public string true_name { get; set; }
    }

    /// <summary>
    /// The amount and fee pair held under JSONDrawBank.full_draw_param, both as text.
    /// </summary>
    public class JSONFullDrawParam
    {
        public string amount { get; set; }
        public string charge_fee { get; set; }
    }

    /// <summary>
    /// Groups the card list, fee settings, per_limit, account and full_draw_param in one reply;
    /// each nested member stays null when its key is absent.
    /// </summary>
    public class JSONDrawBank
    {
        public string retcode { get; set; }
        public string retmsg { get; set; }
        public JSONBank[] banks { get; set; }
        public string charge_fee_refer { get; set; }
        public string fee_rate { get; set; }
        public string limit_desc { get; set; }
        public string pay_fee_flag { get; set; }
        /// <summary>
        /// 最低提现金额（分）
        /// </summary>
        public string per_limit { get; set; }

        /// <summary>
        /// 用户账户余额
        /// </summary>
        public JSONAccount account { get; set; }
        public JSONFullDrawParam full_draw_param { get; set; }
    }

    /// <summary>
    /// Flat counterpart of JSONDrawResult: it has amount, charge_fee and draw_id, but no nested
    /// stage description and no balance.
    /// </summary>
    public class JSONRequestDrawResult
    {
        public string retcode { get; set; }
        public string retmsg { get; set; }
        public string amount { get; set; }
        public string charge_fee { get; set; }
        public string draw_id { get; set; }
        public string time_channel { get; set; }
    }

    /// <summary>
    /// auth_code and reflush_time are both kept as text; the time is not converted to a number or
    /// DateTime here.
    /// </summary>
    public class JSONQrCode
    {
        public string retcode { get; set; }
        public string retmsg { get; set; }
        public string auth_code { get; set; }
        public string reflush_time { get; set; }
    }

    #endregion
}
