/*
 * Holds two settable strings, LicenceData and IconBase64, with no logic of its own.
 */
using System;
using Robot.Framework.Utils;

namespace Robot.Framework.Entities
{
    /// <summary>
    /// 授权缓存类
    /// </summary>
    internal class OEMCacheData
    {
        public String LicenceData
        {
            get;
            set;
        }

        public String IconBase64
        {
            get;
            set;
        }
    }
}
