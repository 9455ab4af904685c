/*
 * Holds the fixed parameters the client presents in its protocol traffic: version numbers,
 * identifiers, server host lists, timing limits and role codes. It also holds a list of account
 * numbers built once when the type is initialized. Most values are static readonly. Some version
 * fields and the server lists are plain static fields, though, so other code can replace them at
 * run time and every later reader sees the new value. Even the readonly arrays can have their
 * elements changed, because readonly protects only the reference.
 */
using System.Collections.Generic;

namespace Robot.Framework
{
    internal static class QQGlobal
    {
        #region Constants
        //哇唧唧哇
        public static readonly ushort TALLENOR_VERSION = 1;
        /// <summary>
        /// QQ客户端版本
        /// </summary>
        public static ushort QQ_CLIENT_VERSION = 14677;
        /// <summary>
        /// Like QQ_CLIENT_VERSION, these fields are assignable statics, unlike the readonly values
        /// further down.
        /// </summary>
        public static uint dwPubNo = 27077;
        public static uint dwSSOVersion = 1115;
        public static uint dwClientVer = 5785;
        /// <summary>
        /// A plain static array of 16 bytes. Both the reference and its contents can be changed by
        /// other code.
        /// </summary>
        public static byte[] bufQQFileMd5 = new byte[] { 0xFE, 0x3F, 0x05, 0x09, 0xF7, 0xA1, 0x92, 0x83, 0x76, 0xE3, 0x25, 0x4B, 0x9F, 0xCE, 0x74, 0x79 };
        /// <summary>
        /// The hex literal 0x10101 is the decimal value 65793.
        /// </summary>
        public static uint dwClientType = 0x10101;
        #endregion

        #region Properties

        /// <summary>
        /// 默认的UDP服务器
        /// </summary>
        public static string[] UdpServers = new string[] { "sz.tencent.com", "sz2.tencent.com", "sz3.tencent.com", "sz4.tencent.com", "sz5.tencent.com", "sz6.tencent.com", "sz7.tencent.com", "sz8.tencent.com", "sz9.tencent.com" };

        /// <summary>
        /// 默认的TCP服务器
        /// </summary>
        public static string[] TcpServers = new string[] { "tcpconn.tencent.com", "tcpconn2.tencent.com", "tcpconn3.tencent.com", "tcpconn4.tencent.com", "tcpconn5.tencent.com", "tcpconn6.tencent.com" };

        /// <summary>
        /// 协议子版本号
        /// </summary>
        public static readonly ushort wSubVer = 1;

        /// <summary>
        /// QQ桌面服务类型
        /// </summary>
        public static readonly uint dwServiceId = 1;

        /// <summary>
        /// Ping包类型
        /// </summary>
        public static readonly byte cPingType = 4;

        /// <summary>
        /// 前钱登录包前缀
        /// </summary>
        public static readonly byte QdPreFix = 0x3E;
        /// <summary>
        /// 前钱登录包后缀
        /// </summary>
        public static readonly byte QdSufFix = 0x68;

        /// <summary>
        /// 前钱协议版本
        /// </summary>
        public static readonly byte cQdProtocolVer = 2;

        /// <summary>
        /// 前钱登录命令0x0004
        /// </summary>
        public static readonly ushort wQdCsCmdNo = 4;

        /// <summary>
        /// 前钱登录子命令
        /// </summary>
        public static readonly byte cQdCcSubNo = 0;

        /// <summary>
        /// 操作系统类型
        /// </summary>
        public static readonly byte cOsType = 3;

        /// <summary>
        /// 安装位数 32:32 64:64
        /// </summary>
        public static readonly byte bIsWOW64 = 1;

        /// <summary>
        /// 驱动版本信息 WinPE版小于0
        /// </summary>
        public static readonly uint dwDrvVersionInfo = 16910337;

        /// <summary>
        /// TSSafeEdit.dat 16
        /// </summary>
        public static readonly byte[] bufVersion_TSSafeEdit_dat = new byte[] { 0x07, 0xDF, 0x00, 0x0A, 0x00, 0x0C, 0x00, 0x01 };

        /// <summary>
        /// QScanEngine.dll
        /// </summary>
        public static readonly byte[] bufVersion_QScanEngine_dll = new byte[] { 0x00, 0x04, 0x00, 0x05, 0x00, 0x00, 0x24, 0xA4 };

        /// <summary>
        /// 记住密码登录
        /// </summary>
        public static readonly byte bRememberPwdLogin = 0x00;

        /// <summary>
        /// 最近检测的接入点
        /// </summary>
        public static readonly uint dwISP = 0;

        /// <summary>
        /// 最近检测的ISP机房
        /// </summary>
        public static readonly uint dwIDC = 0;

        /// <summary>
        /// 天兔IP
        /// </summary>
        public static string[] IPs =
"183.60.48.174\r\n183.60.49.191\r\n183.60.48.165\r\n183.60.48.234\r\n119.147.32.232\r\n119.147.45.14\r\n119.147.45.203\r\n119.147.45.100\r\n125.39.205.119\r\n111.161.52.177\r\n123.151.40.109\r\n123.151.40.108\r\n111.161.52.148\r\n123.151.40.188\r\n183.60.49.183\r\n183.60.48.247\r\n119.147.32.229\r\n119.147.45.40\r\n"
.Split("\r\n".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// 数据包最大大小
        /// </summary>
        public static readonly int QQ_MAX_PACKET_SIZE = 65535;

        /// <summary>
        /// Socket状态变化等待时间
        /// </summary>
        public static readonly int QQ_SEND_TIME_NOACK_PACKET = 4;

        /// <summary>
        /// 发送心跳包时间间隔
        /// </summary>
        public static readonly long QQ_INTERVAL_KEEP_ALIVE = 1000 * 60;

        /// <summary>
        /// 发送超时时间
        /// </summary>
        public static readonly long QQ_TIMEOUT_SEND = 3000;

        /// <summary>
        /// 重发包最大次数
        /// </summary>
        public static readonly int QQ_MAX_RESEND = 4;

        /// <summary>
        /// 群管理员
        /// </summary>
        public static readonly int QQ_ROLE_ADMIN = 1;

        /// <summary>
        /// 群主
        /// </summary>
        public static readonly int QQ_ROLE_STOCKHOLDER = 2;
        #endregion

        #region WechatRobot
        /// <summary>
        /// Filled once by the static constructor. The setter is private, but the List itself can
        /// still have entries added or removed by any caller.
        /// </summary>
        public static List<uint> WechatRobots { get; private set; }

        /// <summary>
        /// Runs once, before the first access to any QQGlobal member.
        /// </summary>
        static QQGlobal()
        {
            WechatRobots = new List<uint>();
            // The comma-separated literal is split and each piece is parsed with uint.Parse. A
            // malformed or out-of-range entry would throw here, and every later access to QQGlobal
            // would then fail with TypeInitializationException.
            string[] QQs = "2854205405,2854196925,2854196310,2854196320,2854196306,2854196314,2854205672,2854200117,2854196324,2854198991,2854196312,2854196311,2854196318,2854209507,2854214473,2854214267,2854196316,2854198999,2854214941,2854211389,2854202380".Split(new char[] { ',' });
            // Entries keep their literal order, and duplicates would be added again, since List
            // performs no uniqueness check.
            foreach (var s in QQs) WechatRobots.Add(uint.Parse(s));
        }
        #endregion
    }
}
