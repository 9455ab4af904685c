/*
 * Defines the robot's editable settings as a PluginConfig subclass whose properties are shown in a
 * property grid. Category, DisplayName and Description control how each setting appears,
 * Browsable(false) hides internal ones, and Editor sends list settings to PropertyGridRichText.
 * The constructor assigns defaults for messaging, logging, mail and credit options. Other defaults
 * come from property initializers, which run before the constructor. Several settings are free
 * text whose accepted values are listed only in their Description, such as the friend and cluster
 * verification replies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using Robot.Framework.SDK;
using Robot.Framework.Utils;
namespace Robot.Framework
{
    public class RobotConfig:PluginConfig
    {
        /// <summary>
        /// Defaults: UDP protocol, logs shown but not saved, every kind of message allowed to send,
        /// the robot's own cluster messages filtered, and a black size-9 font with FontFlag 0. The
        /// lists start empty, so code that reads them can iterate without checking for null.
        /// </summary>
        public RobotConfig()
        {
            UnPluginHist = new List<string>();
            Protocol = "UDP";
            ShowLog = true;
            SaveLog = false;
            OfflineMessage = false;
            ExitSubject = false;
            SilencedExitCluster = false;
            CacheImage = true;
            FilterFromRobot = true;
            FontName = "宋体";
            FontSize = 9;
            HexColor = "#000000";
            FontFlag = 0;
            RandColor = false;
            RemoveMemberPC = true;
            SendQQMessage = true;
            SendClusterMessage = true;
            SendTempMessage = true;
            SendSubjectMessage = true;
            SendAudio = true;
            SleepTime = new List<int>();
            Restart = new List<int>();
            AdminQQs = new List<uint>();
            // Matches tokens such as [积分1-3]. Group 1 captures the single digit 1 as the
            // credit-type index and group 2 captures -3 as the signed amount. Only one digit is
            // allowed for the index, so at most ten types can be addressed.
            ExtcreditsVal = @"\[积分(\d)([\+\-]\d+)\]";
            // Splitting on newline gives three entries, so index 0 is the first type, 1 the second
            // and 2 the third, matching the digit captured by ExtcreditsVal.
            ExtcreditsType = "经验\n金钱\n威望".Split('\n').ToList();
            SMTP = "smtp.163.com";
            EmailPort = 25;
            RKTypeid = "2040";
        }

        #region 隐藏属性
        /// <summary>
        /// Unlike most settings, this group gets its defaults from property initializers rather
        /// than from the constructor.
        /// </summary>
        [Category("设置")]
        [DisplayName("插件处理")]
        [Description("设置为true调用插件")]
        public bool AllowPlugin { get; set; } = true;
        [Category("设置")]
        [DisplayName("检查更新")]
        [Description("")]
        public bool GetUpdate { get; set; } = true;
        [Category("日志")]
        [DisplayName("模块-好友状态")]
        [Description("")]
        public bool ShowFriendStatus { get; set; } = false;
        /// <summary>
        /// Free text rather than an enum. The Description lists the recognised replies, and any
        /// other text serves as the verification content, so a misspelled option quietly becomes a
        /// custom answer.
        /// </summary>
        [Category("验证")]
        [DisplayName("加好友验证")]
        [Description("可选项：忽略、同意并添加对方为好友、需要正确回答问题、同意、拒绝、其他内容作为验证，例如：123")]
        public string AddFriend { get; set; } = "同意并添加对方为好友";
        [Category("验证")]
        [DisplayName("拒绝好友理由")]
        [Description("")]
        public string AddFriendNote { get; set; } = "555，你太坏了，我不想加你！";

        /// <summary>
        /// Question and Answer go with the answer-a-question choice of AddFriend.
        /// </summary>
        [Category("验证")]
        [DisplayName("需要正确回答问题：问题")]
        [Description("")]
        public string Question { get; set; } = "我的电话号码";
        [Category("验证")]
        [DisplayName("需要正确回答问题：答案")]
        [Description("")]
        public string Answer { get; set; } = "8888";
        /// <summary>
        /// Per its Description the accepted values are ignore, agree and reject; the default is
        /// agree.
        /// </summary>
        [Category("验证")]
        [DisplayName("我被邀请加入群或者我是管理员时其他人被邀请加入群")]
        [Description("可选项：忽略、同意、拒绝")]
        public string ClusterInvite { get; set; } = "同意";
        [Category("验证")]
        [DisplayName("我被邀请加入群或者我是管理员时其他人被邀请加入群拒绝理由")]
        [Description("")]
        public string ClusterInviteNote { get; set; } = "想入群？联系我的主人吧！";
        [Category("验证")]
        [DisplayName("有人申请入群，需要我审核")]
        [Description("可选项：忽略、同意、拒绝")]
        public string ClusterNeedAuth { get; set; } = "同意";
        [Category("验证")]
        [DisplayName("我被邀请加入群或者我是管理员时其他人被邀请加入群拒绝理由")]
        [Description("")]
        public string ClusterNeedAuthNote { get; set; } = "想入群？联系我的主人吧！";

        /// <summary>
        /// It has no grid attributes, so it stays browsable and appears under the grid's default
        /// category.
        /// </summary>
        public Dictionary<string, int> UninstallPlugin { get; set; } = new Dictionary<string, int>();

        /// <summary>
        /// Hidden from the grid. The constructor sets Protocol to UDP, while Server has no default
        /// and stays null until something assigns it.
        /// </summary>
        [Browsable(false)]
        public string Protocol { get; set; }
        [Browsable(false)]
        public string Server { get; set; }
        [Browsable(false)]
        public string Skin { get; set; } = "Aero.she";
        /// <summary>
        /// Browsable(false) keeps these lists out of the grid, so only code can change them.
        /// </summary>
        [Browsable(false)]
        public List<uint> ExternalIds { get; set; } = new List<uint>();
        [Browsable(false)]
        public List<string> plugins { get; set; } = new List<string>();
        [Browsable(false)]
        public List<string> UnPluginHist { get; set; } = new List<string>();

        #endregion
        #region 邮箱配置
        /// <summary>
        /// The constructor sets port 25; the account, password and sender name start out null.
        /// </summary>
        [Category("邮件服务器")]
        [DisplayName("SMTP")]
        [Description("推荐使用163、qq邮箱，新号可能没有SMTP权限或者需要去开启\r\n" +
                     "例如：\r\n" +
                     "SMTP：smtp.163.com\r\n" +
                     "管理员邮箱：xxx@163.com\r\n" +
                     "邮箱密码：xxx\r\n" +
                     "发件人：QQ机器人\r\n" +
                     "使用SSL：false\r\n" +
                     "把上面的xxx改成你的邮箱账号和密码即可")]
        public string SMTP { get; set; }
        [Category("邮件服务器")]
        [DisplayName("邮件服务器端口")]
        [Description("通常是25")]
        public int EmailPort { get; set; }
        [Category("邮件服务器")]
        [DisplayName("邮箱账号")]
        [Description("推荐使用163、qq邮箱，方便机器人软件需要发送邮件时使用")]
        public string EmailAccount { get; set; }
        [Category("邮件服务器")]
        [DisplayName("邮箱密码")]
        [Description("如果QQ邮箱设置独立密码，请填写独立密码")]
        public string EmailPassword { get; set; }
        [Category("邮件服务器")]
        [DisplayName("发件人")]
        [Description("对方收到邮件时看到的名字")]
        public string EmailNick { get; set; }
        [Category("邮件服务器")]
        [DisplayName("使用SSL")]
        [Description("邮件服务器是否使用SSL")]
        public bool SSL { get; set; }
        #endregion
        #region 设置
        /// <summary>
        /// Edited through the PropertyGridRichText editor type, as are Restart and SleepTime; the
        /// Description asks for one number per line.
        /// </summary>
        [Category("设置")]
        [DisplayName("管理员QQ")]
        [Description("一行一个QQ，方便插件判断管理员，发送管理员指令时使用\r\n俗称“机主”，机器人主人，很多地方要用")]
        [Editor(typeof(PropertyGridRichText), typeof(UITypeEditor))]
        public List<uint> AdminQQs { get; set; }

        [Category("设置")]
        [DisplayName("自动退出讨论组")]
        [Description("防止别人恶意拉入")]
        public bool ExitSubject { get; set; }
        [Category("设置")]
        [DisplayName("禁言退群")]
        [Description("机器人被禁言或者机器人不是管理被全体禁言时退群")]
        public bool SilencedExitCluster { get; set; }
        [Category("设置")]
        [DisplayName("PC协议踢人、设置管理员等")]
        [Description("频繁踢人可能导致web协议失效，强制使用pc协议踢人")]
        public bool RemoveMemberPC { get; set; }
        [Category("设置")]
        [DisplayName("使用本地图片缓存")]
        [Description("不建议使用，可以提高发送速度，但是缓存毕竟不是真实图片，缓存只是一个“图片地址”")]
        public bool CacheImage { get; set; }

        [Category("设置")]
        [DisplayName("过滤机器人自己发送的群消息")]
        [Description("群里能收到自己发出的消息，如果你不知道什么意思，设置为true")]
        public bool FilterFromRobot { get; set; }

        [Category("设置")]
        [DisplayName("自动换号")]
        [Description("当机器人被冻结、被屏蔽、被挤下线时自动换号上线，号码需要保存到登录列表里")]
        public bool AutoChangeQQ { get; set; }

        /// <summary>
        /// Counts minutes after start, whereas Restart below lists clock hours such as 6 and 18;
        /// the Description is what tells the two apart in the grid.
        /// </summary>
        [Category("设置")]
        [DisplayName("定时重启")]
        [Description("设置机器人每次启动x分钟后就重启")]
        public int RestartTime { get; set; }

        [Category("设置")]
        [DisplayName("定时重启")]
        [Description("设置机器人定时重启，例如：6,18表示早6点和晚6点自动重启")]
        [Editor(typeof(PropertyGridRichText), typeof(UITypeEditor))]
        public List<int> Restart { get; set; }

        /// <summary>
        /// Counted in minutes per its Description; switching accounts relies on numbers saved in
        /// the login list.
        /// </summary>
        [Category("设置")]
        [DisplayName("更换机器人时间（分钟）")]
        [Description("设置机器人每次启动x分钟后就更换登录列表里下一个号码上线")]
        public int ChangeRobotTime { get; set; }

        #endregion
        #region 日志
        [Category("日志")]
        [DisplayName("显示日志")]
        [Description("")]
        public bool ShowLog { get; set; }

        [Category("日志")]
        [DisplayName("保存日志")]
        [Description("")]
        public bool SaveLog { get; set; }
        #endregion
        #region 消息
        [Category("消息")]
        [DisplayName("字体名称")]
        [Description("")]
        public string FontName { get; set; }

        [Category("消息")]
        [DisplayName("字体随机颜色")]
        [Description("")]
        public bool RandColor { get; set; }

        /// <summary>
        /// Stored as a byte, so sizes above 255 cannot be held.
        /// </summary>
        [Category("消息")]
        [DisplayName("字体字号")]
        [Description("")]
        public byte FontSize { get; set; }

        /// <summary>
        /// Expected as # followed by six hex digits, as in the default #000000 and the #ff0000
        /// example.
        /// </summary>
        [Category("消息")]
        [DisplayName("字体颜色")]
        [Description("十六进制颜色码，例如：#ff0000，不懂的百度颜色对照码")]
        public string HexColor { get; set; }

        [Category("消息")]
        [DisplayName("字体样式")]
        [Description("粗体、斜体、下划线")]
        public byte FontFlag { get; set; }

        [Category("消息")]
        [DisplayName("处理离线消息")]
        [Description("如果机器人长期不用，可能积累很多离线消息，启用该设置可以过滤这些离线消息。还是建议机器人24小时挂机，不要限制。")]
        public bool OfflineMessage { get; set; }

        [Category("消息")]
        [DisplayName("允许发送QQ消息")]
        [Description("")]
        public bool SendQQMessage { get; set; }

        [Category("消息")]
        [DisplayName("允许发送群消息")]
        [Description("")]
        public bool SendClusterMessage { get; set; }

        [Category("消息")]
        [DisplayName("允许发送临时对话")]
        [Description("")]
        public bool SendTempMessage { get; set; }

        [Category("消息")]
        [DisplayName("允许发送讨论组消息")]
        [Description("")]
        public bool SendSubjectMessage { get; set; }

        [Category("消息")]
        [DisplayName("允许发送语音")]
        [Description("如果不用可以关闭，提高效率")]
        public bool SendAudio { get; set; }

        /// <summary>
        /// Lists clock hours during which the robot sends nothing, for example 4 and 5.
        /// </summary>
        [Category("消息")]
        [DisplayName("不发消息时间")]
        [Description("可以让机器人定时休息，例如：4,5点机器人不工作")]
        [Editor(typeof(PropertyGridRichText), typeof(UITypeEditor))]
        public List<int> SleepTime { get; set; }

        /// <summary>
        /// StartSleep is in seconds and QueueSend in milliseconds per their Descriptions; neither
        /// is set by the constructor, so both default to 0.
        /// </summary>
        [Category("消息")]
        [DisplayName("启动休眠")]
        [Description("为了缓解刚启动时消息过多等问题，可以设置启动后休息60秒再开始工作。")]
        public int StartSleep { get; set; }
        [Category("消息")]
        [DisplayName("队列发送")]
        [Description("有的机器人工作性质不同，消息内容敏感，比如广告，可以设置x毫秒发送一条，降低发送速度。")]
        public int QueueSend { get; set; }

        #endregion
        #region 验证码
        /// <summary>
        /// RKTypeid gets its default from the constructor; the account and password start out null.
        /// </summary>
        [Category("验证码识别")]
        [DisplayName("若快打码账号")]
        [Description("第三方网站 http://www.ruokuai.com/")]
        public string RKUser { get; set; }

        [Category("验证码识别")]
        [DisplayName("若快打码密码")]
        [Description("第三方网站 http://www.ruokuai.com/")]
        public string RKPassword { get; set; }

        [Category("验证码识别")]
        [DisplayName("若快打码编码")]
        [Description("第三方网站 http://www.ruokuai.com/，因验证码经常变换类型，请自行设置，参考：http://www.ruokuai.com/home/pricetype")]
        public string RKTypeid { get; set; }

        #endregion
        #region 积分、金钱、威望
        /// <summary>
        /// Marked Obsolete and hidden from the grid, yet the constructor still assigns it a default
        /// pattern.
        /// </summary>
        [Category("积分")]
        [DisplayName("积分变量")]
        [Description("发送消息内容带该变量，可以对用户的积分进行操作，方便插件开发，不用设置为空即可。\r\n" +
                     "正则表达式格式，不懂不要改或者设置为空")]
        [Browsable(false)]
        [Obsolete("已停用此字段")]
        public string ExtcreditsVal { get; set; }

        /// <summary>
        /// Not set by the constructor, so it is false.
        /// </summary>
        [Category("积分")]
        [DisplayName("通用积分")]
        [Description("所有群共用积分，开启后，无论在哪个群还是私聊机器人，查询积分结果都一样")]
        [Browsable(false)]
        [Obsolete("已停用此字段")]
        public bool GlobalExtcredits { get; set; }

        [Category("积分")]
        [DisplayName("积分类型")]
        [Description("多个积分使用空行分割，积分类型不要随意删除，因为如果别的插件调用被删除的积分会出错，除非你确定积分没有用了才可以删除。" +
                     "积分类型有些地方需要填写数字，第一个用0代替，第二个用1代替，第三个积分用2代替。" +
                     "默认值：经验\r\n\r\n金钱\r\n\r\n威望")]
        [Editor(typeof(PropertyGridRichText), typeof(UITypeEditor))]
        [Browsable(false)]
        [Obsolete("已停用此字段")]
        public List<string> ExtcreditsType { get; set; }
        #endregion
        #region 支付
        /// <summary>
        /// Starts null; the Description documents the built-in transfer command as a recipient
        /// number, an amount and a note separated by spaces.
        /// </summary>
        [Category("支付设置")]
        [DisplayName("支付密码")]
        [Description("开通接口请到官方QQ群免费申请\r\n" +
                     "使用转账、发红包需要填写支付密码，钱包和绑定的银行卡内留少量准备金即可。\r\n" +
                     "如果填写密码，请不要安装来路不明的软件、插件。\r\n" +
                     "如果机器人无法发送红包或者转账，请使用你的手机QQ测试是否可以发送红包\r\n" +
                     "发红包插件，请到插件商城下载“红包际遇”\r\n" +
                     "系统自带指令：\r\n" +
                     "钱包余额\r\n" +
                     "转账 QQ 金额 备注，例如：转账 123456789 50 5毛钱拿去，非好友转账不能少于1毛钱")]
        [Editor(typeof(PropertyGridRichText), typeof(UITypeEditor))]
        public string PayPassword { get; set; }
        /// <summary>
        /// Holds only the last four digits of the bound card; it is empty unless the user fills it
        /// in.
        /// </summary>
        [Category("支付设置")]
        [DisplayName("卡号后四位")]
        [Description("绑定的银行卡号后四位，提现时使用，不使用提现功能可以不填写\r\n如果填写，请不要在卡内留过多现金。")]
        public string CardTail { get; set; }
        #endregion
    }
}
