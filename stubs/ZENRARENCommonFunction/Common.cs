// Stand-in for the maker's common library (ZENRARENCommonFunction), which cannot be had:
// only the members BelleRa calls, doing the real work.
using System;
using Newtonsoft.Json;

namespace ZENRARENCommonFunction.Common
{
    /// <summary>
    /// JSON序列化与反序列化
    /// </summary>
    public static class JsonHelper
    {
        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// 反序列化；读进object的嵌套对象是JObject，ToString()得到JSON文本
        /// </summary>
        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }

    /// <summary>
    /// 时间戳工具
    /// </summary>
    public static class ToolsFunction
    {
        private static readonly DateTime m_unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Unix时间戳（秒）
        /// </summary>
        public static string timeToTimeStamp(DateTime time)
        {
            return ((long)(time.ToUniversalTime() - m_unixEpoch).TotalSeconds).ToString();
        }

        /// <summary>
        /// Unix时间戳（毫秒）
        /// </summary>
        public static string timeToTimeStampForMilliseconds(DateTime time)
        {
            return ((long)(time.ToUniversalTime() - m_unixEpoch).TotalMilliseconds).ToString();
        }
    }
}
