/*
 * Looks up one group member's card as command 0x514 through the base class's Post. The caller sets
 * ExternalId and Index, which BuildBody sends together with fixed option flags. ParseBody copies
 * the member's QQ and Card from the reply into the same object's properties.
 */
using System;
using Robot.Framework.Utils;
using ProtoBuf;

namespace Robot.Framework.HTTPCONN
{
    class MemberCard : HttpConn
    {
        public MemberCard(QQUser User)
            : base(User)
        {
            cmd = 0x514;
        }

        /// <summary>
        /// Both must be set before Post; ExternalId goes into request field 1 and Index into field
        /// 7.
        /// </summary>
        public UInt32 ExternalId { get; set; }
        public UInt32 Index { get; set; }

        /// <summary>
        /// Outputs, written only by a successful ParseBody.
        /// </summary>
        public UInt32 QQ { get; set; }
        public string Card { get; set; }

        internal override byte[] BuildBody()
        {
            // Flag2 and Flag3 are zero but marked IsRequired, so they are still written; the
            // option flags are all 1.
            var PB = new MemberCardRequest
            {
                ExternalId = ExternalId,
                Flag2 = 0,
                Flag3 = 0,
                Options = new MemberCardOptions
                {
                    Flag1 = 0x1,
                    Flag5 = 0x1,
                    Flag13 = 0x1,
                    Flag14 = 0x1,
                    Flag15 = 0x1,
                    Flag16 = 0x1,
                    Flag17 = 0x1,
                },
                Index = Index
            };

            return Util.PBSerialize(PB);
        }

        internal override bool ParseBody()
        {
            var PB = Util.PBDeserialize<MemberCardResponse>(RespData);
            // A reply without the member block (no such member) counts as failure.
            if(PB != null && PB.Member != null)
            {
                QQ = PB.Member.QQ;
                // Card is null if the reply has no field 5.
                Card = PB.Member.Card;
                return true;
            }
            return false;
        }

        [ProtoContract]
        internal class MemberCardRequest
        {
            [ProtoMember(1)]
            public uint ExternalId { get; set; }
            [ProtoMember(2, IsRequired = true)]
            public byte Flag2 { get; set; }
            [ProtoMember(3, IsRequired = true)]
            public byte Flag3 { get; set; }
            [ProtoMember(6)]
            public MemberCardOptions Options { get; set; }
            [ProtoMember(7)]
            public uint Index { get; set; }
        }

        [ProtoContract]
        internal class MemberCardOptions
        {
            [ProtoMember(1)]
            public byte Flag1 { get; set; }
            [ProtoMember(5)]
            public byte Flag5 { get; set; }
            [ProtoMember(13)]
            public byte Flag13 { get; set; }
            [ProtoMember(14)]
            public byte Flag14 { get; set; }
            [ProtoMember(15)]
            public byte Flag15 { get; set; }
            [ProtoMember(16)]
            public byte Flag16 { get; set; }
            [ProtoMember(17)]
            public byte Flag17 { get; set; }
        }

        [ProtoContract]
        internal class MemberCardResponse
        {
            [ProtoMember(1)]
            public uint ExternalId { get; set; }
            [ProtoMember(2, IsRequired = true)]
            public MemberCardInfo Member { get; set; }
            [ProtoMember(4)]
            public byte Flag4 { get; set; }
            [ProtoMember(11)]
            public uint Index { get; set; }
        }

        [ProtoContract]
        internal class MemberCardInfo
        {
            [ProtoMember(1)]
            public uint QQ { get; set; }
            [ProtoMember(5)]
            public string Card { get; set; }
            [ProtoMember(12)]
            public uint Flag12 { get; set; }
        }
    }
}
