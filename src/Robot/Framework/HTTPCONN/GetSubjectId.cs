/*
 * Asks for the account's discussion-group cluster ids as command 0xC10 through the HTTP request
 * path in the base class. Post sends the fixed body from BuildBody, decrypts the reply into
 * RespData and then calls ParseBody. ParseBody fills ClusterIds only when the reply carries a
 * result with retcode 0.
 */
using ProtoBuf;
using Robot.Framework.Utils;
using System.Collections.Generic;
using System.Linq;

namespace Robot.Framework.HTTPCONN
{
    class GetSubjectId : HttpConn
    {
        /// <summary>
        /// Stays null until a successful ParseBody; a failed reply leaves the previous value in
        /// place.
        /// </summary>
        public List<uint> ClusterIds { get; set; }

        public GetSubjectId(QQUser User)
            : base(User)
        {
            // The base class's BuildHead writes this value into the head's Cmd field.
            cmd = 0xC10;
        }

        internal override byte[] BuildBody()
        {
            // In protobuf encoding this is field 1 as a varint (tag byte 8 = field 1, wire type 0)
            // with the value 1.
            return new byte[] { 8, 1 };
        }
        internal override bool ParseBody()
        {

            var PB = Util.PBDeserialize<SubjectResponse>(RespData);
            // A missing result block counts as failure, as does any non-zero retcode; in both
            // cases ClusterIds is not touched.
            if(PB != null && PB.ret != null && PB.ret.retcode == 0)
            {
                // An account without discussion groups gets no items (or no list): no ids.
                ClusterIds = (PB.Subjects?.Subjects ?? new SubjectItem[0]).Select(c => c.ClusterId).ToList();
                return true;
            }
            return false;
        }

        [ProtoContract]
        internal class SubjectResultInfo
        {
            [ProtoMember(1)]
            public int retcode { get; set; }
            [ProtoMember(2)]
            public string retmsg { get; set; }
        }

        [ProtoContract]
        internal class SubjectList
        {
            [ProtoMember(1)]
            public SubjectItem[] Subjects { get; set; }
        }

        [ProtoContract]
        internal class SubjectItem
        {
            [ProtoMember(1)]
            public uint ClusterId { get; set; }
        }

        /// <summary>
        /// Field 3 holds the list wrapper; ParseBody reads only fields 1 and 3.
        /// </summary>
        [ProtoContract]
        internal class SubjectResponse
        {
            [ProtoMember(1)]
            public SubjectResultInfo ret { get; set; }
            [ProtoMember(2)]
            public int Flag2 { get; set; }
            [ProtoMember(3)]
            public SubjectList Subjects { get; set; }
        }
    }
}
