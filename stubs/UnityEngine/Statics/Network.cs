// Stand-ins for the engine's legacy Network, reachability and Ping: reachability is this machine's, Ping sends a real ICMP echo.
using System;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Network
    {
        public static bool isClient { get { return false; } }

        // No facilitator is contacted, so with a network the result stays undetermined.
        public static ConnectionTesterStatus TestConnection()
        {
            return NetworkInterface.GetIsNetworkAvailable() ? ConnectionTesterStatus.Undetermined : ConnectionTesterStatus.Error;
        }
    }

    public enum ConnectionTesterStatus { Error = -2, Undetermined = -1 }

    public enum NetworkReachability { }

    public enum iPhoneNetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaWiFiNetwork }

    public static class iPhoneSettings
    {
        public static iPhoneNetworkReachability internetReachability
        {
            get { return NetworkInterface.GetIsNetworkAvailable() ? iPhoneNetworkReachability.ReachableViaWiFiNetwork : iPhoneNetworkReachability.NotReachable; }
        }
    }

    // isDone turns true only when a reply arrives; a timeout or failure leaves it false, as the callers expect.
    public sealed class Ping
    {
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        volatile int ms = -1;

        public string ip { get; }
        public bool isDone { get { return done; } }

        public Ping(string address)
        {
            ip = address;
            CancellationToken token = cancel.Token;
            Task.Run(async () =>
            {
                try
                {
                    using (System.Net.NetworkInformation.Ping p = new System.Net.NetworkInformation.Ping())
                    {
                        PingReply reply = await p.SendPingAsync(address, TimeSpan.FromSeconds(5), null, null, token);
                        if (reply.Status == IPStatus.Success)
                        {
                            ms = (int)reply.RoundtripTime;
                            done = true;
                        }
                    }
                }
                catch (Exception) { }
            });
        }

        public void DestroyPing() { cancel.Cancel(); }
    }
}
