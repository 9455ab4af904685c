/*
 * Declares nested protobuf-net contracts for a long message. JsonLongMsg holds JsonA702 at field
 * 1. JsonA702 carries a header, JsonA702_0A, at field 1 and a body, JsonA702_1A, at field 3. The
 * body nests through JsonA702_1A_0A (field 1) to JsonA702_1A_12 (field 2), which holds two
 * byte-array payload wrappers at fields 1 and 51. The header carries numeric ids, a time and a
 * number, nick bytes, and an A201_10 block at field 20. Field numbers, not property names, fix the
 * wire layout, so renaming a property keeps compatibility but changing a number does not.
 */
using ProtoBuf;
using System;

namespace Robot.Framework.im.longconn.jsonMsg
{
    public class JsonMsg
    {

        [ProtoContract]
        public class JsonLongMsg
        {
            [ProtoMember(1)]
            public JsonA702 _JsonLongMsg { get; set; }
            
        }

        #region 长消息
        [ProtoContract]
        public class JsonA702
        {
            [ProtoMember(1)]
            public JsonA702_0A msg_0A { get; set; }
            [ProtoMember(3)]
            public JsonA702_1A msg_1A { get; set; }
        }
        [ProtoContract]
        public class JsonA702_0A
        {
            [ProtoMember(1)]
            public UInt32 QQ { get; set; }
            [ProtoMember(2)]
            public UInt32 GroupNumber { get; set; }
            [ProtoMember(3)]
            public UInt32 NO { get; set; }
            [ProtoMember(5)]
            public UInt32 msg_Id { get; set; }
            [ProtoMember(6)]
            public UInt32 msg_time { get; set; }
            [ProtoMember(7)]
            public UInt32 msg_Number { get; set; }
            /// <summary>
            /// Kept as raw bytes; no text decoding happens in these contracts.
            /// </summary>
            [ProtoMember(14)]
            public byte[] Nick { get; set; }

            /// <summary>
            /// Field 20 nests another message holding a single uint at field 2.
            /// </summary>
            [ProtoMember(20)]
            public A201_10 _10 { get; set; }
        }

        [ProtoContract]
        public class JsonA702_1A
        {
            [ProtoMember(1)]
            public JsonA702_1A_0A _0A { get; set; }
        }

        [ProtoContract]
        public class JsonA702_1A_0A
        {
            [ProtoMember(2)]
            public JsonA702_1A_12 _1A_0A_12 { get; set; }

        }


        [ProtoContract]
        public class JsonA702_A201
        {
            [ProtoMember(2)]
            public UInt32 no1 { get; set; }

        }
        [ProtoContract]
        public class JsonA702_F201_0A
        {
            [ProtoMember(2)]
            public UInt32 no1 { get; set; }

        }


        [ProtoContract]
        public class JsonA702_EF01_12
        {
            [ProtoMember(2)]
            public UInt32 no1 { get; set; }
        }

        [ProtoContract]
        public class JsonA702_1A_12
        {
            /// <summary>
            /// The payloads at fields 1 and 51 both stay byte arrays here; interpreting them is
            /// left to the caller.
            /// </summary>
            [ProtoMember(1)]
            public JsonA702_1A_12_0A_1_51_1 _0A { get; set; }
            [ProtoMember(51)]
            public JsonA702_1A_12_9A03_151_51 _9A03 { get; set; }
        }
        [ProtoContract]
        public class JsonA702_1A_12_0A_1_51_0A
        {
            [ProtoMember(1)]
            public JsonA702_1A_12_9A03_0E _0A { get; set; }
        }

        [ProtoContract]
        public class JsonA702_1A_12_0A_1_51_1
        {
            [ProtoMember(1)]
            public byte[] _0E { get; set; }
        }

        [ProtoContract]
        public class JsonA702_1A_12_9A03_151_51
        {
            [ProtoMember(1)]
            public byte[] _D301 { get; set; }
        }
        [ProtoContract]
        public class JsonA702_1A_12_9A03_0E
        {
            [ProtoMember(1)]
            public byte[] _0E { get; set; }
        }


        [ProtoContract]
        public class A201_10
        {
            [ProtoMember(2)]
            public UInt32 _01 { get; set; }
        }

        #endregion


    }
}
