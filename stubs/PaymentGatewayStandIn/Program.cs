// Stand-in for the payment gateways and the maker's payment service: the console program.
using System;
using System.Threading;

namespace PaymentGatewayStandIn
{
    public static class Program
    {
        /// <summary>
        /// Listens on 127.0.0.1 at the port given as the first argument (default 18080) until stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 18080;
            using (GatewayStandIn standIn = new GatewayStandIn(port))
            {
                standIn.Start();
                Console.WriteLine("Payment gateway stand-in listening on http://127.0.0.1:{0}/", port);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
