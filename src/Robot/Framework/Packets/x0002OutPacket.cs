/*
 * Outgoing packet fixed to command 0x0002, with the cluster subcommand given at construction.
 * ClusterId and ExternalId are properties for the caller to set, and no body is defined here.
 */
using Robot.Framework.Utils;
using System;

namespace Robot.Framework.Packets
{
    class x0002OutPacket : OutPacket
    {

        /// <summary>
        /// 群ID
        /// </summary>
        public UInt32 ClusterId { get; set; }
        /// <summary>
        /// 外部群ID
        /// </summary>
        public uint ExternalId { get; set; }
        ///SubCommand
        public ClusterCommand SubCommand { get; set; }
        /// <summary>
        /// 群命令封包
        /// </summary>
        public x0002OutPacket(QQClient client, ClusterCommand SubCommand)
            : base(client, QQCommand.Command0002)
        {
            this.SubCommand = SubCommand;
        }
    }
}
