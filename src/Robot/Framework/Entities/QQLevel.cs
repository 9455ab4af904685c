using System;

namespace Robot.Framework.Entities
{
    /// <summary>
    /// 查询QQLevel
    /// </summary>
    [Obsolete("因旧接口失效，请使用QQLevelInfo代替")]
    public class QQLevel
    {
        /// <summary>
        /// ret
        /// </summary>
        public Int32 ret { get; set; }

        /// <summary>
        /// uin is text here but uint in GUEST_INFO, so values from the two types need converting
        /// before they are compared.
        /// </summary>
        public String uin { get; set; }

        public String nick_name { get; set; }

        public Int32 is_sqq { get; set; }

        public Int32 is_year_sqq { get; set; }

        public Int32 sqq_level { get; set; }

        public String qq_level { get; set; }

        public Int32 is_club { get; set; }

        public Int32 is_superclub { get; set; }

        public Int32 is_year_club { get; set; }

        public Int32 level { get; set; }

        public Int32 is_login { get; set; }

        public Int32 iospay_white { get; set; }

        /// <summary>
        /// Int32 time value; no conversion is done in this class.
        /// </summary>
        public Int32 servertime { get; set; }

        public String today { get; set; }

        public Int32 delay { get; set; }
    }

    /// <summary>
    /// QQ等级信息
    /// </summary>
    public class QQLevelInfo
    {
        /// <summary>
        /// Both parts may be null when the reply leaves them out.
        /// </summary>
        public GUEST_INFO info { get; set; }
        public GUEST_LEVEL_INFO level_info { get; set; }
    }

    public class GUEST_INFO
    {
        /// <summary>
        /// QQ号码
        /// </summary>
        public uint uin { get; set; }
        /// <summary>
        /// SVIP？
        /// </summary>
        public int is_superclub { get; set; }
        /// <summary>
        /// 年费会员
        /// </summary>
        public int is_year_club { get; set; }
        /// <summary>
        /// VIP？
        /// </summary>
        public int is_club { get; set; }
        /// <summary>
        /// VIP过期时间
        /// </summary>
        public int club_end_timestamp { get; set; }
        /// <summary>
        /// QQ等级
        /// </summary>
        public int level { get; set; }
        /// <summary>
        /// 升级累计
        /// </summary>
        public int add_step { get; set; }
        /// <summary>
        /// 当前进度
        /// </summary>
        public string qq_speed { get; set; }
        /// <summary>
        /// 今天进度
        /// </summary>
        public string speed_today { get; set; }
        /// <summary>
        /// 距离下一级
        /// </summary>
        public int left_days { get; set; }
    }

    public class GUEST_LEVEL_INFO
    {
        /// <summary>
        /// 不为0提示错误
        /// </summary>
        public int ret { get; set; }
        /// <summary>
        /// QQ号码
        /// </summary>
        public uint uin { get; set; }
        /// <summary>
        /// 昵称
        /// </summary>
        public string sNickName { get; set; }
        /// <summary>
        /// 等级五颜六色的
        /// </summary>
        public string iQQLevel { get; set; }
    }
}
