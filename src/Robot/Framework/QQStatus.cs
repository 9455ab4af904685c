/*
 * One-byte status codes; those from 在线 to 请勿打扰 step by 0x0A, that is by 10.
 */
using System;

namespace Robot.Framework
{
    public enum QQStatus : Byte
    {
        未知 = 0x00,
        删除 = 0x02,
        在线 = 0x0A,
        离线 = 0x14,
        离开 = 0x1E,
        隐身 = 0x28,
        忙碌 = 0x32,
        Q我吧 = 0x3C,
        请勿打扰 = 0x46,
        微信在线 = 0xc9,
        微信接收离线消息 = 0xfa
    }
}
