// Stand-in for the maker's common library (ZENRARENCommonFunction), which cannot be had:
// only the members BelleRa calls, doing the real work.
using System.Security.Cryptography;
using System.Text;

namespace ZENRARENCommonFunction.DataAlgorithm
{
    /// <summary>
    /// MD5摘要
    /// </summary>
    public static class MessageDigestAlgorithm5
    {
        /// <summary>
        /// 32位小写十六进制MD5（UTF-8）
        /// </summary>
        public static string GetMd5_32(string source)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder builder = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(source ?? "")))
                {
                    builder.Append(b.ToString("x2"));
                }
                return builder.ToString();
            }
        }
    }
}
