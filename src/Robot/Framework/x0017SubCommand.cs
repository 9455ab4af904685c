/*
 * Two-byte option codes, listed out of numeric order; casts and comparisons depend only on each
 * value.
 */
namespace Robot.Framework
{
    #region x0017子命令集
    internal enum x0017SubCommand : ushort
    {
        Option0009 = 0x0009,//申请聊天密钥
        Option000A = 0x000a,
        Option0021 = 0x0021,//查询客户端可用版本
        Option0022 = 0x0022,//查询聊天密钥
        Option002B = 0x002b,//传送PSKey
        Option002C = 0x002c,//获取用户备注等信息
        Option002D = 0x002d,//获取好友列表
        /// <summary>
        /// Option002E and Option0030 carry the same description but are distinct values, so they
        /// are not interchangeable.
        /// </summary>
        Option002E = 0x002e,//处理验证信息
        Option002F = 0x002f,//修改状态
        Option0030 = 0x0030,//处理验证信息
        Option0041 = 0x0041,//获取用户分组信息
        Option0052 = 0x0052,
        Option0053 = 0x0053,//获取用户等级
        Option0054 = 0x0054,
        Option0055 = 0x0055,//获取用户好友分组
        Option0056 = 0x0056,//修改用户分组
        Option0057 = 0x0057,
        Option00BB = 0x00bb,//获取隐私设置
        Option00BF = 0x00bf,
        Option00E7 = 0x00e7,
        Option02DF = 0x02df,
        /// <summary>
        /// 0x0206 follows 0x02df here and 0x00d0 comes last; order is irrelevant to the values.
        /// </summary>
        Option0206 = 0x0206,
        Option020C = 0x020c,
        Option0210 = 0x0210,
        Option02DC = 0x02dc,
        Option00D0 = 0x00d0,
    }
    #endregion
}
