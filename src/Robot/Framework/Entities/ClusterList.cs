using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Robot.Framework.Utils;

namespace Robot.Framework.Entities
{
    /// <summary>
    /// 群对象集合，继承自 ConcurrentDictionary
    /// </summary>
    public class ClusterList : ConcurrentDictionary<UInt32, Cluster>
    {
        /// <summary>
        /// Maps an ExternalId to the base-dictionary key of the same group, so a group can be found
        /// by either id.
        /// </summary>
        private readonly ConcurrentDictionary<UInt32, UInt32> keyValues = new ConcurrentDictionary<UInt32, UInt32>();
        /// <summary>
        /// 传入InternalId返回群对象，传入ExternalId返回群对象
        /// </summary>
        /// <param name="ExternalId"></param>
        public new Cluster this[UInt32 ExternalId]
        {
            get
            {
                return Get(ExternalId);
            }
        }

        /// <summary>
        /// 传入InternalId返回群对象，传入ExternalId返回群对象
        /// </summary>
        /// <param name="ExternalId"></param>
        /// <returns></returns>
        public Cluster Get(UInt32 ExternalId)
        {
            // The base key is tried first; only on a miss is the id treated as an ExternalId. If
            // an ExternalId equals another group's key, that other group is returned.
            // Each lookup is one TryGetValue, so a group removed meanwhile gives null, not a throw.
            Cluster cluster;
            if (base.TryGetValue(ExternalId, out cluster))
                return cluster;

            UInt32 uin;
            if (keyValues.TryGetValue(ExternalId, out uin))
            {
                if (base.TryGetValue(uin, out cluster))
                    return cluster;
            }
            // A miss returns null instead of throwing.
            return null;
        }

        /// <summary>
        /// Adding an existing key replaces the group. ExternalId 0 is never mapped. An ExternalId
        /// that is already mapped keeps its first key.
        /// </summary>
        internal void Add(UInt32 key, Cluster value)
        {
            if (!this.ContainsKey(key))
                base.TryAdd(key, value);
            else
                base[key] = value;

            if (value.ExternalId!=0 && !keyValues.ContainsKey(value.ExternalId))
                keyValues.TryAdd(value.ExternalId, key);
        }

        internal void Remove(UInt32 key)
        {
            if (this.ContainsKey(key))
            {
                Cluster cluster;
                base.TryRemove(key, out cluster);
                // The ExternalId mapping goes together with the group, so Get stops resolving it.
                if (cluster != null && keyValues.ContainsKey(cluster.ExternalId))
                {
                    uint uin;
                    keyValues.TryRemove(cluster.ExternalId, out uin);
                }
            }
        }

        /// <summary>
        /// 获取群列表
        /// </summary>
        /// <returns>返回泛型集合（Cluster）</returns>
        public List<Cluster> GetALL()
        {
            // Snapshot copy: later changes to the collection do not show in the returned list.
            return new List<Cluster>(this.Values.ToArray());
        }



        // （以下方法被弃用）
        #region obse

        /// <summary>
        /// 该参数已被弃用
        /// </summary>
        /// <param name="key"></param>
        /// <param name="addValueFactory"></param>
        /// <param name="updateValueFactory"></param>
        /// <returns></returns>
        [Obsolete("Method is deprecated")]
        public new Cluster AddOrUpdate(UInt32 key, Func<uint, Cluster> addValueFactory, Func<uint, Cluster, Cluster> updateValueFactory)
        {
            // These hiding members change nothing and return null or false. Add and Remove are
            // therefore the only writers, which keeps keyValues in step with the groups. Calls
            // through a base-type reference still reach the ConcurrentDictionary members.
            return null;
        }
        /// <summary>
        /// 该参数已被弃用
        /// </summary>
        /// <param name="key"></param>
        /// <param name="addValue"></param>
        /// <param name="updateValueFactory"></param>
        /// <returns></returns>
        [Obsolete("Method is deprecated")]
        public new Cluster AddOrUpdate(UInt32 key, Cluster addValue, Func<uint, Cluster, Cluster> updateValueFactory)
        {
            return null;
        }
        /// <summary>
        /// 该参数已被弃用
        /// </summary>
        [Obsolete("Method is deprecated")]
        public new void Clear()
        {
        }
        /// <summary>
        /// 该参数已被弃用
        /// </summary>
        /// <param name="key"></param>
        /// <param name="valueFactory"></param>
        /// <returns></returns>
        [Obsolete("Method is deprecated")]
        public new Cluster GetOrAdd(UInt32 key, Func<uint, Cluster> valueFactory)

        {
            return null;
        }
        /// <summary>
        /// 该参数已被弃用
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        [Obsolete("Method is deprecated")]
        public new Cluster GetOrAdd(UInt32 key, Cluster value)
        {
            return null;
        }
        /// <summary>
        /// 该参数已被弃用
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        [Obsolete("Method is deprecated")]
        public new bool TryAdd(UInt32 key, Cluster value)
        {
            return false;
        }
        /// <summary>
        /// 该参数已被弃用
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        [Obsolete("Method is deprecated")]
        public new bool TryGetValue(UInt32 key, out Cluster value)
        {
            // Always reports a miss, even for present keys; lookups go through Get.
            value = null;
            return false;
        }
        /// <summary>
        /// 该参数已被弃用
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        [Obsolete("Method is deprecated")]
        public new bool TryRemove(UInt32 key, out Cluster value)
        {
            value = null;
            return false;
        }
        /// <summary>
        /// 该参数已被弃用
        /// </summary>
        [Obsolete("Method is deprecated")]
        public new bool TryUpdate(UInt32 key, Cluster newValue, Cluster comparisonValue)
        {
            return false;
        }
        #endregion
    }
}
