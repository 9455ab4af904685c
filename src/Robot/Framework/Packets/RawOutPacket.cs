/*
 * Outgoing packet whose body is whatever byte array the caller stored in bytes, sent exactly as
 * given.
 */
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
    class RawOutPacket : OutPacket
    {
        public byte[] bytes { get; set; }
        public RawOutPacket(QQClient client,QQCommand Command) : base(client, Command)
        {

        }
        public override byte[] PutBody()
        {
                return bytes;
        }
    }
}
