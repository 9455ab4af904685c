/*
 * Turns a received frame into a typed InPacket chosen by its command and links it to the OutPacket
 * it answers. Command 0002 frames take two steps: a generic x0002InPacket decrypts the frame, then
 * the first byte of its body selects a cluster class that takes over its fields through the copy
 * constructor. Other listed commands map straight to one class each, unlisted commands become
 * UnknownInPacket, and 00B5 yields null.
 */
using System;
using System.IO.Compression;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
    class PacketParse
    {
        /// <summary>
        /// Passed to every packet constructor, which reads client.User for the keys and the user's
        /// cluster list.
        /// </summary>
        private QQClient client;

        public PacketParse(QQClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// 根据不同命令，创建不同对象
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public InPacket Parse(QQCommand command, OutPacket outPacket, byte[] data)
        {
            // Stays null until a constructor returns. For 0002 it holds the generic packet before
            // the subcommand is examined.
            InPacket packet = null;
            try
            {
                // The command argument picks the class. The constructor reads Command from the
                // frame again, and the two values are not compared here.
                switch (command)
                {
                    case QQCommand.Command0002:
                        {
                            // Decrypts with the session key. If that fails, Data is null and the
                            // next step throws.
                            packet = new x0002InPacket(client, outPacket, data);
                            // Cluster out packets write this same byte first, and each cluster
                            // ParseBody skips it. A null or empty Data throws here, and the catch
                            // below then returns the generic x0002InPacket already assigned.
                            ClusterCommand subCommand = (ClusterCommand)packet.Data[0];
                            // Any subcommand not listed below leaves the generic x0002InPacket as
                            // the result.
                            switch (subCommand)
                            {
                                case ClusterCommand.Command02:
                                    // Each cluster constructor copies the header fields and Data
                                    // from the generic packet, so no bytes are decrypted twice.
                                    packet = new ClusterSettingInPacket(packet as x0002InPacket);
                                    break;
                                case ClusterCommand.Command1B:
                                    packet = new ClusterAdminInPacket(packet as x0002InPacket);
                                    break;
                                case ClusterCommand.Command06:
                                    packet = new ClusterInfoInPacket(packet as x0002InPacket);
                                    break;
                                case ClusterCommand.Command08:
                                    packet = new ClusterUpdateInPacket(packet as x0002InPacket);
                                    break;
                                case ClusterCommand.Command09:
                                    packet = new ClusterQuitInPacket(packet as x0002InPacket);
                                    break;
                                case ClusterCommand.Command30:
                                    packet = new ClusterCreateInPacket(packet as x0002InPacket);
                                    break;
                                case ClusterCommand.Command31:
                                    packet = new ClusterMemberChangeInPacket(packet as x0002InPacket);
                                    break;
                                case ClusterCommand.Command32:
                                    packet = new ClusterQueryInPacket(packet as x0002InPacket);
                                    break;
                                case ClusterCommand.Command33:
                                    packet = new ClusterSubjectInPacket(packet as x0002InPacket);
                                    break;
                                case ClusterCommand.Command3D:
                                    packet = new ClusterTitleInPacket(packet as x0002InPacket);
                                    break;
                                case ClusterCommand.Command0C:
                                    packet = new ClusterMembersInPacket(packet as x0002InPacket);
                                    break;
                                // 8E and 8F are the same subcommand values that
                                // ClusterCardOutPacket and ClusterMemberCardsOutPacket send.
                                case ClusterCommand.Command8E:
                                    packet = new ClusterMemberInPacket(packet as x0002InPacket);
                                    break;
                                case ClusterCommand.Command2A:
                                    packet = new GroupMessageInPacket(packet as x0002InPacket);
                                    break;
                                case ClusterCommand.Command3B:
                                    packet = new ClusterMessageInPacket(packet as x0002InPacket);
                                    break;
                                case ClusterCommand.Command72:
                                    packet = new ClusterMembersListInPacket(packet as x0002InPacket);
                                    break;
                                case ClusterCommand.Command73:
                                    packet = new TempSessionInPacket(packet as x0002InPacket);
                                    break;
                                case ClusterCommand.Command8F:
                                    packet = new ClusterMemberCardsInPacket(packet as x0002InPacket);
                                    break;
                                // ClusterTokenInPacket stores its token on a Cluster only if the
                                // user's list already contains that cluster id.
                                case ClusterCommand.Command7A:
                                    packet = new ClusterTokenInPacket(packet as x0002InPacket);
                                    break;
                            }
                        }
                        break;
                    // From here on, the raw frame and outPacket go straight to one class
                    // constructor, with no second dispatch.
                    case QQCommand.Command0004:
                        packet = new x0004InPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command0134:
                        packet = new x0134InPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command00EC:
                        packet = new x00ecInPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command0058:
                        packet = new x0058InPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command0061:
                        packet = new x0061InPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command005C:
                        packet = new x005cInPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command003C:
                        packet = new x003cInPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command0017:
                        packet = new x0017InPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command0081:
                        packet = new x0081InPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command00A8:
                        packet = new x00a8InPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command00AE:
                        packet = new x00aeInPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command00CD:
                        packet = new x00cdInPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command00CE:
                        packet = new x00ceInPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command00E0:
                        packet = new x00e0InPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command00E2:
                        packet = new x00e2InPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command0115:
                        packet = new x0115InPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command0125:
                        packet = new x0125InPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command0129:
                        packet = new x0129InPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command012B:
                        packet = new x012bInPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command0195:
                        packet = new x0195InPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command0001:
                        packet = new x0001InPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command001D:
                        packet = new x001dInPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command003E:
                        packet = new x003eInPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command0126:
                        packet = new x0126InPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command0027:
                        packet = new x0027InPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command0067:
                        packet = new x0067InPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command000A:
                        packet = new x000aInPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command000D:
                        packet = new x000dInPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command00D1:
                        packet = new x00d1InPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command00B7:
                        packet = new x00b7InPacket(client, outPacket, data);
                        break;
					// 00B5 is recognised but produces no packet, so the caller receives null for
					// it.
					case QQCommand.Command00B5:
						break;
                    case QQCommand.Command01B9:
                        packet = new x01b9InPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command01BB:
                        packet = new x01bbInPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command01DC:
                        packet = new x01dcInPacket(client, outPacket, data);
                        break;
                    case QQCommand.Command0388:
                        packet = new x0388InPacket(client, outPacket, data);
                        break;
					case QQCommand.Command03F7:
						packet = new x03F7InPacket(client, outPacket, data);
						break;
					case QQCommand.Command03FA:
						packet = new x03faInPacket(client, outPacket, data);
						break;
					case QQCommand.Command0391:
						packet = new x0391InPacket(client, outPacket, data);
						break;
					case QQCommand.Command039B:
						packet = new x039bInPacket(client, outPacket, data);
						break;
					case QQCommand.Command03E3:
						packet = new x03e3InPacket(client, outPacket, data);
						break;
					case QQCommand.Command0352:
						packet = new x0352InPacket(client, outPacket, data);
						break;
					case QQCommand.Command006D:
						packet = new x006DInPacket(client, outPacket, data);
						break;
                    default:
                        // Unknown commands still yield an object, unlike Packet05Parse, which
                        // returns null for them.
                        packet = new UnknownInPacket(client, outPacket, data);
                        break;
                }
            }
            catch (Exception e)
            {
                // Reached only by exceptions that escape a constructor or the subcommand read.
                // InPacket's own constructor logs and swallows its header and decryption errors.
                QQLog.Error("数据包解析失败", e);
            }
            // Null for 00B5, or when a constructor outside the 0002 branch throws.
            return packet;
        }
    }
}
