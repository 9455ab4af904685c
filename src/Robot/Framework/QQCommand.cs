/*
 * Names the 16-bit command codes of the client protocol, each member named after its own hex
 * value, such as Command0825 for 0x0825. Its UInt16 base matches the cmd argument of
 * dAgentReceive, so a received code can be cast straight to this type. Members are grouped loosely
 * rather than sorted, which does not affect lookups.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Robot.Framework
{
    internal enum QQCommand : UInt16
    {
        /// <summary>
        /// 65535 is the largest UInt16 and lies above every listed code; casting an unlisted code
        /// yields an unnamed value, not Unknown, so Unknown must be assigned explicitly.
        /// </summary>
        Unknown =  65535,//未知命令
        Command0001 = 0x0001,//检查更新
        Command0002 = 0x0002,//用户相关
        Command000A = 0x000a,//获取分组
        Command000D = 0x000d,//获取用户在线状态
        Command0017 = 0x0017,//心跳
        Command001D = 0x001d,//修改签名
        Command0027 = 0x0027,//未知
        Command003C = 0x003c,//未知
        Command003E = 0x003e,
        Command0058 = 0x0058,//删除好友
        Command0059 = 0x0059,//获取好友信息
        Command005C = 0x005c,//发送验证信息
        Command0061 = 0x0061,//未知4
        Command0062 = 0x0062,//获取用户签名
        Command0067 = 0x0067,
        Command006D = 0x006D,
        Command0081 = 0x0081,
        Command0099 = 0x0099,//未知
        Command00A8 = 0x00a8,
        Command00AE = 0x00ae,
        Command00B5 = 0x00b5,
        Command00B7 = 0x00b7,
        Command00B9 = 0x00b9,
        Command00BA = 0x00ba,
        Command00CD = 0x00cd,
        Command00CE = 0x00ce,
        Command00D1 = 0x00d1,//发送好友验证请求
        Command00EC = 0x00ec,//查询管理员
        Command0104 = 0x0104,
        Command0115 = 0x0115,
        Command0125 = 0x0125,//检查token
        Command0126 = 0x0126,//未知
        Command0129 = 0x0129,//未知
        Command0134 = 0x0134,
        Command0169 = 0x0169,
        Command0195 = 0x0195,//搜索用户
        Command01BB = 0x01bb,//搜索群
        /// <summary>
        /// 0x0836 sits between 0x0825 and 0x0828 here; declaration order has no effect on the
        /// values.
        /// </summary>
        Command0825 = 0x0825,
        Command0836 = 0x0836,
        Command0828 = 0x0828,//登录包
        Command0817 = 0x0817,
        Command0818 = 0x0818,
        Command0819 = 0x0819,

        //发消息
        Command0030 = 0x0030,
        Command0031 = 0x0031,
        Command0032 = 0x0032,//发送消息
        Command0033 = 0x0033,

        //共享
        Command00D4 = 0x00d4,
        Command00E0 = 0x00e0,
        Command00E2 = 0x00e2,
        Command012B = 0x012b,//未知

        Command0319 = 0x0319,
        Command01C0 = 0x01c0,

        Command0065 = 0x0065,

        Command019B = 0x019b,

        Command01A5 = 0x01a5,

        Command01AE = 0x01ae,

        Command01DC = 0x01dc,//改昵称

        Command0351 = 0x0351,
        /// <summary>
        /// 0X with a capital X is the same hex prefix, so this is 0x00de.
        /// </summary>
        Command00DE = 0X00de,
        Command01B9 = 0x01b9,

        Command0021 = 0X0021, //获取群Code
        Command0023 = 0X0023, //获取群信息
        Command0026 = 0X0026,

        Command0388 = 0x0388,
        Command0391 = 0x0391,
        Command039B = 0x039b,

        Command03F7 = 0x03f7,
        Command03FA = 0x03fa,
        Command03E3 = 0x03e3,

        Command0352=  0x0352,
        /// <summary>
        /// 0x7ff equals 0x07ff, which matches the four-digit name.
        /// </summary>
        Command07FF = 0x7ff,
        Command0004 = 0x0004,//申请token,
    }
}
