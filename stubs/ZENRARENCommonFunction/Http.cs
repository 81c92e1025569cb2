// Stand-in for the maker's common library (ZENRARENCommonFunction), which cannot be had:
// only the members BelleRa calls, doing the real work.
using System.Net;
using System.Net.Sockets;

namespace ZENRARENCommonFunction.Http
{
    /// <summary>
    /// 本机信息
    /// </summary>
    public static class GetSystemInfo
    {
        /// <summary>
        /// 本机的第一个IPv4地址，没有时为127.0.0.1
        /// </summary>
        public static string GetIPAddress()
        {
            try
            {
                foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
                {
                    if (address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        return address.ToString();
                    }
                }
            }
            catch (SocketException)
            {
            }
            return "127.0.0.1";
        }
    }
}
