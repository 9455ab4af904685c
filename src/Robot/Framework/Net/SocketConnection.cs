/*
 * Runs one UDP or TCP connection through a ProxySocket, together with the packet bookkeeping
 * around it. Connect waits up to three seconds for the connection and then starts a receive loop
 * in which each completed receive starts the next one. Over TCP the loop rebuilds frames from a
 * two-byte length prefix. Each packet is either handed raw to AgentReceive, or matched by header,
 * command and sequence to a packet sent earlier, acknowledged when needed, deduplicated, parsed
 * and raised through ReceivePacketEvent. Send records outgoing packets in sentPackets, and a
 * one-second timer resends expired ones until their ResendCount runs out, then raises
 * SendTimeOutEvent. Both packet lists are guarded by lock(this).
 */
using Org.Mentalis.Network.ProxySocket;
using Robot.Framework.Packets;
using Robot.Framework.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Robot.Framework.Net
{
    /// <summary>
    /// 网络连接
    /// </summary>
    internal class SocketConnection
    {
        /// <summary>
        /// Set to null by Close; Connected checks for null, so callbacks that arrive after Close
        /// return early.
        /// </summary>
        ProxySocket socket;
        /// <summary>
        /// 服务器端点，用于重新连接
        /// </summary>
        public IPEndPoint Server { get; set; }
        /// <summary>
        /// 连接是否有效
        /// </summary>
        public bool Connected { get { return socket != null && socket.Connected; } }

        QQClient client;
        QQUser QQUser;
        /// <summary>
        /// Sent packets still waiting for a reply, matched on Header, Command and Sequence; reply
        /// packets are never added.
        /// </summary>
        List<OutPacket> sentPackets = new List<OutPacket>();
        /// <summary>
        /// Seven-byte keys of packets already handled, used to drop duplicates; trimmed by half
        /// once it passes 1000 entries.
        /// </summary>
        List<byte[]> receivedPackets = new List<byte[]>();
        /// <summary>
        /// Shared by every receive: it holds a whole UDP datagram, or a TCP frame including its
        /// two-byte length prefix.
        /// </summary>
        byte[] receiveBuf = new byte[QQGlobal.QQ_MAX_PACKET_SIZE];
        PacketParse parse02;
        Packet05Parse parse05;
        Timer resendTimer;
        // Over TCP: bytes of the current frame already in receiveBuf.
        int tcpReceived;

        /// <summary>
        /// Set by EndConnect and waited on by Connect.
        /// </summary>
        AutoResetEvent reset = new AutoResetEvent(false);

        /// <summary>
        /// 接收数据包事件
        /// </summary>
        internal event EventHandler<QQEventArgs<InPacket, OutPacket>> ReceivePacketEvent;
        /// <summary>
        /// 发送超时事件
        /// </summary>
        internal event EventHandler<QQEventArgs<InPacket, OutPacket>> SendTimeOutEvent;
        /// <summary>
        /// Socket异常事件
        /// </summary>
        internal event dSocketException SocketException;
        /// <summary>
        /// 机器人代理收包事件
        /// </summary>
        internal event dAgentReceive AgentReceive;

        /// <summary>
        /// 创建网络连接
        /// </summary>
        /// <param name="client">机器人</param>
        public SocketConnection(QQClient client, AddressFamily addressFamily, SocketType socketType, ProtocolType protocolType)
                {
                        // The resend timer starts here, before Connect, and ticks every second
                        // even if no connection is ever made.
                        this.client = client;
            this.QQUser = client.User;
            parse02 = new PacketParse(client);
            parse05 = new Packet05Parse(client);
            socket = new ProxySocket(addressFamily, socketType, protocolType);
            //创建重发定时器
            StartResendTimer();
        }

        // Methods
        /// <summary>
        /// 连接服务器
        /// </summary>
        /// <param name="server">服务器端点</param>
        /// <returns>是否成功</returns>
        public bool Connect(IPEndPoint server)
        {
            try
            {
                Server = server;
                // The socket is passed as the async state, but EndConnect reads the field instead.
                IAsyncResult ar = socket.BeginConnect(server, new AsyncCallback(EndConnect), socket);
                // Mono completes a UDP connect synchronously and never calls EndConnect.
                if((ar.CompletedSynchronously && Connected) || reset.WaitOne(3000))
                {
                    // The receive loop starts only after the connection is confirmed.
                    BeginDataReceive(socket);
                    return true;
                }
            }
            catch(Exception ex)
            {
                if(SocketException != null) SocketException(ex);
                QQLog.Error("连接异常", ex);
            }
            // Reached on timeout or after an exception has been reported.
            return false;
        }

        /// <summary>
        /// 连接完成
        /// </summary>
        /// <param name="ar">异步数据状态</param>
        void EndConnect(IAsyncResult ar)
        {
            // The event is set only on success, so a failed connect makes Connect wait the full
            // three seconds and return false.
            if(Connected) reset.Set();
        }

        /// <summary>
        /// 开始接收数据
        /// </summary>
        /// <param name="socket">连接</param>
        void BeginDataReceive(ProxySocket socket)
        {
            try
            {
                if(!Connected) return;
                receiveBuf.Initialize();
                // Over TCP only the rest of the current frame is asked for: its 2-byte length
                // first, then up to the length it gives (which counts those 2 bytes).
                socket.BeginReceive(receiveBuf
                    , QQUser.IsUdp ? 0 : tcpReceived
                    , QQUser.IsUdp ? receiveBuf.Length : (tcpReceived < 2 ? 2 : (receiveBuf[0] << 8 | receiveBuf[1])) - tcpReceived
                    , SocketFlags.None
                    , new AsyncCallback(EndDataReceive)
                    , socket);
            }
            catch(Exception ex)
            {
                QQLog.Error("开始接收异常", ex);
            }
        }
        /// <summary>
        /// 接收数据完成
        /// </summary>
        /// <param name="ar">异步数据状态</param>
        void EndDataReceive(IAsyncResult ar)
        {
            try
            {
                byte Header;
                QQCommand Command;
                UInt16 Sequence;

                if(!Connected) return;
                var length = socket.EndReceive(ar);
                if(length <= 0) return;
                if(!QQUser.IsUdp)
                {
                    // Example: a frame whose first two bytes are 0x00 0x64 is 100 bytes long. The
                    // first receive asks for 2 bytes; at tcpReceived 2 the next asks for 98 at
                    // offset 2. If only 40 arrive, tcpReceived is 42 and the next asks for 58 at
                    // offset 42, until 100 is reached.
                    tcpReceived += length;
                    // Until the frame is whole, the rest of it is asked for.
                    if(tcpReceived < 2 || tcpReceived < (receiveBuf[0] << 8 | receiveBuf[1]))
                    {
                        BeginDataReceive(socket);
                        return;
                    }
                    // length now covers the whole frame, prefix included; tcpReceived is reset
                    // before any new receive so the next frame starts at offset 0.
                    length = tcpReceived;
                    tcpReceived = 0;
                }

                // Packets shorter than 16 bytes are dropped before any header byte is read, so the
                // indexes up to buffer[8] below stay in range; receiving goes on.
                if(length < 16)
                {
                    QQLog.Write("接收数据长度不足，丢弃");
                    BeginDataReceive(socket);
                    return;
                }
                // A copy is taken because the next receive reuses receiveBuf; over TCP the
                // two-byte prefix is left out.
                var buffer = QQUser.IsUdp ? receiveBuf.Take(length).ToArray() : receiveBuf.Skip(2).Take(length - 2).ToArray();
                //再次接收数据
                BeginDataReceive(socket);

                //代理请求
                var cmd = (UInt16)((buffer[3] << 8) | buffer[4]);
                // The command is read from bytes 3–4 whatever the header. These commands go to
                // AgentReceive only and skip matching, acknowledgement, deduplication and
                // ReceivePacketEvent.
                switch((QQCommand)cmd)
                {
                    case QQCommand.Command00BA:
                    case QQCommand.Command0104:
                    case QQCommand.Command0817:
                    case QQCommand.Command0818:
                    case QQCommand.Command0819:
                    case QQCommand.Command0825:
                    case QQCommand.Command0828:
                    case QQCommand.Command0836:
                        if(AgentReceive != null) AgentReceive(cmd, buffer);
                        return;
                    default:
                        break;
                }

                // For header 0x05 both fields sit two bytes later than for 0x02. Example: a 0x05
                // packet with bytes 7–8 equal to 0x01 0x2C has Sequence 300.
                Header = buffer[0];
                switch(Header)
                {
                    case 0x02:
                        Command = (QQCommand)((buffer[3] << 8) | buffer[4]);
                        Sequence = (UInt16)((buffer[5] << 8) | buffer[6]);
                        break;
                    case 0x05:
                        Command = (QQCommand)((buffer[5] << 8) | buffer[6]);
                        Sequence = (UInt16)((buffer[7] << 8) | buffer[8]);
                        break;
                    default:
                        QQLog.Write("无法识别的数据包头{0}", Header.ToString("X2"));
                        // Unknown headers are dropped with no event; the next receive has already
                        // been started.
                        return;
                }

                InPacket inPacket = null;
                OutPacket outPacket = null;
                lock(this)
                {
                    // The first match is taken out of the list, which also ends its resends; a
                    // duplicate reply then finds no outPacket.
                    outPacket = sentPackets.FirstOrDefault(p => p.Header == Header && p.Command == Command && p.Sequence == Sequence);
                    if(outPacket != null) sentPackets.Remove(outPacket);
                }

                #region 解析数据包
                switch(Header)
                {
                    case 0x02:
                        // Only the 0x02 parser receives the matched request.
                        inPacket = parse02.Parse(Command, outPacket, buffer);
                        break;
                    case 0x05:
                        inPacket = parse05.Parse(Command, buffer);
                        break;
                }

                //回复确认
                if(inPacket != null && inPacket.Data != null)
                {
                    // The acknowledgement carries the first 16 bytes of Data, or all of Data if it
                    // is shorter.
                    byte[] reply = inPacket.Data.Length >= 0x10 ? inPacket.Data.Take(0x10).ToArray() : inPacket.Data;
                    // This runs before deduplication, so a repeated 0017 or 00CE packet is
                    // acknowledged again and then dropped below.
                    switch(Command)
                    {
                        case QQCommand.Command0017:
                        case QQCommand.Command00CE:
                            //读确认
                            Send(new ReplyOutPacket(client, Command)
                            {
                                Sequence = Sequence,
                                Reply = reply
                            });
                            break;
                    }
                }

                lock(this)
                {
                    switch(Header)
                    {
                        //用Header、Command、Sequence作为唯一键
                        case 0x02:
                            // For 0x02 the key is bytes 0–6 (header, two bytes, command,
                            // sequence); for 0x05 it is bytes 0–2 plus 5–8. Both kinds share the
                            // list as seven-byte arrays.
                            if(receivedPackets.Exists(b => b[0] == buffer[0]
                                && b[1] == buffer[1] && b[2] == buffer[2] && b[3] == buffer[3] && b[4] == buffer[4]
                                && b[5] == buffer[5] && b[6] == buffer[6]))
                            {
                                //丢弃重复包
                                return;
                            }
                            receivedPackets.Add(new byte[] { buffer[0], buffer[1], buffer[2], buffer[3], buffer[4], buffer[5], buffer[6] });
                            break;
                        //用Header、Command、Sequence作为唯一键
                        case 0x05:
                            if(receivedPackets.Exists(b => b[0] == buffer[0]
                                && b[1] == buffer[1] && b[2] == buffer[2] && b[3] == buffer[5] && b[4] == buffer[6] && b[5] == buffer[7] && b[6] == buffer[8]))
                            {
                                //丢弃重复包
                                return;
                            }
                            receivedPackets.Add(new byte[] { buffer[0], buffer[1], buffer[2], buffer[5], buffer[6], buffer[7], buffer[8] });
                            break;
                        default:
                            QQLog.Write("未知数据包头");
                            return;
                    }
                    // Example: at 1001 keys, 500 of the oldest are removed, leaving 501; a packet
                    // whose key was removed is handled again if it comes back.
                    if(receivedPackets.Count > 1000) receivedPackets.RemoveRange(0, receivedPackets.Count / 2);
                }

                // Both packets are linked only for non-duplicates; a duplicate has already left
                // outPacket out of sentPackets.
                if(outPacket != null && inPacket != null)
                {
                    inPacket.OutPacket = outPacket;
                    outPacket.InPacket = inPacket;
                }
                #endregion

                //解析数据包
                if(inPacket != null)
                {
                    try
                    {
                        // A parse error is logged, and the event is still raised with the partly
                        // parsed packet; inPacket can also be null when it is raised.
                        inPacket.ParseBody();
                    }
                    catch(Exception ex)
                    {
                        QQLog.Write("{0}/{1}\r\n{2}", Command, ex.Message, inPacket.Data.ToHex("", "{0} "));
                    }
                }
                //触发事件
                if(ReceivePacketEvent != null)
                    ReceivePacketEvent(this, new QQEventArgs<InPacket, OutPacket>(QQUser, inPacket, outPacket));
            }
            catch(Exception ex)
            {
                // Any other failure in handling is reported here; the next receive has usually
                // been started already.
                if(SocketException != null) SocketException(ex);
                QQLog.Error("接收异常", ex);
            }
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="outPacket">要发送的数据包</param>
        public void Send(OutPacket outPacket)
        {
            try
            {
                // Silently does nothing when disconnected or given null.
                if(!Connected || outPacket == null) return;
                var buffer = outPacket.ToBytes();
                // Packets under 16 bytes, or with no bytes, are logged and not sent.
                if(buffer != null && buffer.Length >= 0x10)
                {
                    // Tracked before it goes out, not in EndSendData: a reply can arrive first
                    // (at once over loopback) and must find its request.
                    if(!(outPacket is ReplyOutPacket))
                        lock(this)
                        {
                            // Contains stops a timer-driven resend from adding the packet twice;
                            // for resends the timeout is refreshed in EndSendData instead.
                            if(!sentPackets.Contains(outPacket))
                            {
                                outPacket.TimeOut = DateTime.Now.AddMilliseconds(QQGlobal.QQ_TIMEOUT_SEND);
                                sentPackets.Add(outPacket);
                                //有些包没有响应（无回应），清理50%的包
                                if(sentPackets.Count > 20000) sentPackets.RemoveRange(0, sentPackets.Count / 2);
                            }
                        }
                    // The packet is passed as async state so EndSendData can update its resend
                    // bookkeeping.
                    socket.BeginSend(buffer, 0, buffer.Length, SocketFlags.None, new AsyncCallback(EndSendData), outPacket);
                }
                else
                    QQLog.Write("发送数据无效或者少于0x10个字节\r\n{0}\r\n", buffer.ToHex("\r\n", "{0} "));
            }
            catch(Exception ex)
            {
                if(SocketException != null) SocketException(ex);
                QQLog.Error("发送异常", ex);
            }
        }

        /// <summary>
        /// 发送完成
        /// </summary>
        /// <param name="ar">异步数据状态</param>
        void EndSendData(IAsyncResult ar)
        {
            try
            {
                if(!Connected) return;
                OutPacket outPacket = (OutPacket)ar.AsyncState;
                socket.EndSend(ar);
                // Reply packets are not tracked, so they have no resend bookkeeping.
                if(outPacket is ReplyOutPacket) return;
                outPacket.DateTime = DateTime.Now;
                // ResendCount drops on every completed send, the first one included. Example: with
                // ResendCount 2 the first send leaves 1, one timer resend leaves 0, and the next
                // expiry raises SendTimeOutEvent, for two sends in all.
                if(outPacket.ResendCount > 0)
                {
                    outPacket.ResendCount--;
                    outPacket.TimeOut = DateTime.Now.AddMilliseconds(QQGlobal.QQ_TIMEOUT_SEND);
                }
            }
            catch(SocketException ex)
            {//有些情况下会报错，先忽略
                // Socket errors on completion are only logged and are not raised through
                // SocketException.
                QQLog.Error("网络异常", ex);
            }
            catch(Exception ex)
            {
                if(SocketException != null) SocketException(ex);
                QQLog.Error("发送完成异常", ex);
            }
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="bytes">要发送的字节</param>
        public void SendByte(byte[] bytes)
        {
            try
            {
                if(!Connected) return;
                if(bytes != null && bytes.Length >= 0x10)
                {
                    // Raw bytes are not tracked: there is no reply matching, no resend and no
                    // completion callback.
                    socket.BeginSend(bytes, 0, bytes.Length, SocketFlags.None, null, null);
                }
                else
                    QQLog.Write("发送数据无效或者少于0x10个字节\r\n{0}\r\n", bytes.ToHex("\r\n", "{0} "));
            }
            catch(Exception ex)
            {
                if(SocketException != null) SocketException(ex);
                QQLog.Error("发送异常", ex);
            }
        }

        /// <summary>
        /// 关闭连接
        /// </summary>
        public void Close()
        {
            // The resend timer stops with the connection, and the socket is disposed whether or
            // not it is still connected.
            StopResendTimer();
            // Close can be called more than once; the null check makes later calls stop after the
            // timer.
            if(socket == null) return;
            socket.Dispose();
            socket = null;
        }

        /// <summary>
        /// 开始重发机制
        /// </summary>
        void StartResendTimer()
        {
            // Any earlier timer is disposed first, so only one resend timer is running.
            StopResendTimer();
            resendTimer = new Timer(o =>
            {
                try
                {
                    lock(this)
                    {
                        //重发
                        sentPackets.Where(p => p.ResendCount > 0 && p.TimeOut < DateTime.Now).ToList().ForEach(pck =>
                        {
                            Send(pck);
                        });

                        //超时
                        sentPackets.Where(p => p.ResendCount == 0 && p.TimeOut < DateTime.Now).ToList().ForEach(p =>
                        {
                            if(SendTimeOutEvent != null) SendTimeOutEvent(this, new QQEventArgs<InPacket, OutPacket>(QQUser, null, p));
                            sentPackets.Remove(p);
                        });
                    }
                }
                catch(Exception ex)
                {
                    QQLog.Error("重发异常", ex);
                }
            }, null, 1000, 1000);
        }

        /// <summary>
        /// 停止重发机制
        /// </summary>
        void StopResendTimer()
        {
            if(resendTimer != null) resendTimer.Dispose();
        }
    }
}
