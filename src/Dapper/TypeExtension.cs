/*
 * Extension that tests whether a Type is anonymous by requiring both a non-inherited
 * CompilerGeneratedAttribute and "AnonymousType" in its full name; a null type returns false.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Dapper
{
    public static class TypeExtension
    {
        /// <summary>
        /// 匿名类
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsAnonymousType(this Type type)
        {
            if (type == null) return false;
            bool hasCompilerGeneratedAttribute = type.GetCustomAttributes(typeof(CompilerGeneratedAttribute), false).Count() > 0;
            bool nameContainsAnonymousType = type.FullName.Contains("AnonymousType");

            return hasCompilerGeneratedAttribute && nameContainsAnonymousType;
        }
    }
}
