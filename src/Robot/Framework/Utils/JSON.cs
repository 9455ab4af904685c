/*
 * A thin wrapper over JavaScriptSerializer. Deserialize maps blank or malformed input to
 * default(T) instead of throwing, and Clone copies an object by serializing it and reading it
 * back.
 */
using System;
using System.Web.Script.Serialization;

namespace Robot.Framework.Utils
{
    public class JSON
    {
        public static T Deserialize<T>(string str)
        {
            if (string.IsNullOrWhiteSpace(str)) return default(T);
            try {
                JavaScriptSerializer JsSerializer = new JavaScriptSerializer();
                return JsSerializer.Deserialize<T>(str);
            } catch (Exception) {
                return default(T);
            }
        }

        public static string Serialize(object obj)
        {
            JavaScriptSerializer JsSerializer = new JavaScriptSerializer();
            return JsSerializer.Serialize(obj);
        }

        /// <summary>
        /// The copy keeps only what the serializer writes and reads back. A failed round trip
        /// yields default(T).
        /// </summary>
        public static T Clone<T>(T t)
        {
            return Deserialize<T>(Serialize(t));
        }
    }
}
