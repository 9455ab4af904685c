/*
 * Inbound packet for command 0x0002 that carries a cluster subcommand. The first constructor wraps
 * an already parsed InPacket and records the given subcommand; the second builds one from a raw
 * buffer and leaves SubCommand at its default.
 */
namespace Robot.Framework.Packets
{
    class x0002InPacket : InPacket
    {
        /// 子命令
        public ClusterCommand SubCommand { get; set; }

        public x0002InPacket(ClusterCommand SubCommand, InPacket inPacket)
            : base(inPacket)
        {
            this.SubCommand = SubCommand;
        }
        public x0002InPacket(QQClient client, OutPacket outPacket, byte[] buffer)
            : base(client, outPacket, buffer)
        {
        }
    }
}
