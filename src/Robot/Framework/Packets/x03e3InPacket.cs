/*
 * Receives the reply to the 0x03E3 request, but ParseBody ignores the body and keeps nothing from
 * it.
 */
using Robot.Framework.Utils;
using ProtoBuf;
namespace Robot.Framework.Packets
{
    class x03e3InPacket : InPacket
    {

        public x03e3InPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer)
        {

        }

        public override void ParseBody()
        {

        }
    }
}
