/*
 * Stores per-account settings as JSON. Save and Load<T> share GetFile, so each subclass gets its
 * own file, named after its runtime type, in the account's folder. Only Load assigns QQ, so a
 * config made with new has QQ 0, and Save then writes under folder 0.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Web.Script.Serialization;
using Robot.Framework.Utils;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 账号配置基类：以 JSON 保存在 ./QQ/{QQ}/{类型名}.json
    /// </summary>
    public class PluginConfig
    {
        /// <summary>
        /// 配置所属的QQ号，由 Load 设置，不写入文件
        /// </summary>
        [Browsable(false)]
        [ScriptIgnore]
        public uint QQ { get; set; }

        /// <summary>
        /// 保存配置
        /// </summary>
        public void Save()
        {
            File.WriteAllText(GetFile(QQ, GetType()), JSON.Serialize(this), Encoding.UTF8);
        }

        /// <summary>
        /// 读取账号的配置，没有配置文件时返回默认值
        /// </summary>
        public static T Load<T>(uint QQ) where T : PluginConfig, new()
        {
            string file = GetFile(QQ, typeof(T));
            T config = File.Exists(file) ? JSON.Deserialize<T>(File.ReadAllText(file, Encoding.UTF8)) : null;
            // A missing file and a JSON null both end up here, and the caller gets a fresh default
            // instance.
            if (config == null) config = new T();
            config.QQ = QQ;
            return config;
        }

        private static string GetFile(uint QQ, Type type)
        {
            return Path.Combine(Util.MapPath($"./QQ/{QQ}"), type.Name + ".json");
        }
    }
}
