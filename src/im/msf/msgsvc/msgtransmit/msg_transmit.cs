/*
 * Protobuf-net contracts for bundling several msg_comm.Msg records. PbMultiMsgTransmit pairs the
 * message list with named byte buffers, while PbMultiMsgNew holds only the list. Both put the list
 * at tag 1, so a PbMultiMsgTransmit payload read as PbMultiMsgNew yields the same messages and
 * skips pbItemList.
 */
using System.Collections.Generic;
using ProtoBuf;
using im.msf.msgcomm;

namespace im.msf.msgsvc.msgtransmit
{
    internal class msg_transmit
    {
        [ProtoContract]
        internal class PbMultiMsgItem
        {
            [ProtoMember(1)]
            public string fileName { get; set; }

            [ProtoMember(2)]
            public byte[] buffer { get; set; }
        }
        [ProtoContract]
        internal class PbMultiMsgNew
        {
            [ProtoMember(1)]
            public List<msg_comm.Msg> msg { get; set; }
        }
        [ProtoContract]
        internal class PbMultiMsgTransmit
        {
            [ProtoMember(1)]
            public List<msg_comm.Msg> msg { get; set; }

            [ProtoMember(2)]
            public List<PbMultiMsgItem> pbItemList { get; set; }
        }
    }
}
