// Stand-in for the maker's common library (ZENRARENCommonFunction), which cannot be had:
// only the members BelleRa calls, doing the real work.
using System;
using System.Diagnostics;

namespace ZENRARENCommonFunction.Log
{
    /// <summary>
    /// 日志：写到System.Diagnostics.Trace，由宿主程序的配置决定去处
    /// </summary>
    public static class LogHelper
    {
        public static void WriteDebugLog(Type type, string message)
        {
            Write("DEBUG", type, message, null);
        }

        public static void WriteWarningLog(Type type, string message, Exception ex)
        {
            Write("WARN", type, message, ex);
        }

        public static void WriteErrorLog(Type type, string message, Exception ex)
        {
            Write("ERROR", type, message, ex);
        }

        private static void Write(string level, Type type, string message, Exception ex)
        {
            Trace.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2} - {3}{4}",
                DateTime.Now, level, type == null ? "" : type.FullName, message, ex == null ? "" : " " + ex));
        }
    }
}
