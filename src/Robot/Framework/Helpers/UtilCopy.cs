/*
 * Copies public instance property values from one object onto another by matching property names
 * through reflection. GetPropertyInfos supplies the source properties, and CopyTo writes each
 * non-null value to the target property of the same name.
 */
using System;
using System.Reflection;

namespace Robot.Framework.Helpers
{
    /// <summary>
    /// 通过反射，实现对象的复制，比如从数据库取出的数据，复制到视图相关的匿名类型
    /// </summary>
    public class UtilCopy
    {

        /// <summary>
        /// 获取对象属性，支持匿名
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static PropertyInfo[] GetPropertyInfos(Type type)
        {
           return type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
        }

        /// <summary>
        /// 转换目标对象
        /// </summary>
        /// <typeparam name="S"></typeparam>
        /// <typeparam name="T"></typeparam>
        /// <param name="s"></param>
        /// <param name="t"></param>
        public static void CopyTo<S, T>(S s, T t)
        {
            //获取属性
            PropertyInfo[] pis1 = GetPropertyInfos(s.GetType());

            // Runtime types are used rather than S and T, so properties declared only on a derived
            // type are matched too.
            Type targetType = t.GetType();
            foreach (PropertyInfo pi1 in pis1)
            {
                PropertyInfo pi2 = targetType.GetProperty(pi1.Name);
                object v1 = pi1.GetValue(s, null);
                // Null source values are skipped, so the target keeps its current value. Source
                // properties with no same-named target property are ignored.
                if (pi2 != null && v1!=null)
                {
                    pi2.SetValue(t, v1, null);
                }
            }
        }

    }
}
