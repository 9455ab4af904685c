/*
 * Declares protobuf-net contracts for a request body that carries a list of uin/read-time pairs.
 * Each pair serializes uin, last_read_time and type as fields 1, 2 and 4. Type is marked
 * IsRequired, so it is written even when it is 0.
 */
using System.Collections.Generic;

namespace Robot.Framework.im.cs.cmd0x319
{
    class cmd0x319
    {
        [ProtoBuf.ProtoContract]
        internal class UinPairReadInfo
        {
            [ProtoBuf.ProtoMember(1)]
            public long uin
            {
                get;
                set;
            }
            [ProtoBuf.ProtoMember(2)]
            public long last_read_time
            {
                get;
                set;
            }
            [ProtoBuf.ProtoMember(4, IsRequired = true)]
            public uint type
            {
                get;
                set;
            }
        }


        [ProtoBuf.ProtoContract]
        internal class ReqBody
        {
            [ProtoBuf.ProtoMember(1)]
            public List<cmd0x319.UinPairReadInfo> uinPairReadInfos
            {
                get;
                set;
            }

        }


    }
}
