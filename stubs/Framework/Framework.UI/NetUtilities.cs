// Stand-in for the framework's UI-thread helpers (outside code).
using System;
using System.Windows;

namespace Framework.UI
{
    public static class NetUtilities
    {
        /// <summary>Runs func on the application's dispatcher (at once when already on it) and gives its result.</summary>
        public static T InvokeIfNecessary<T>(Func<T> func)
        {
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                return func();
            return dispatcher.Invoke(func);
        }

        /// <summary>Runs the action on the application's dispatcher thread, directly when already there (or when there is no application).</summary>
        public static void InvokeIfNecessary(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action);
        }
        /// <summary>Queues the action on the application's dispatcher thread, or runs it directly when there is no application.</summary>
        public static void BeginInvokeIfNecessary(Action action, System.Windows.Threading.DispatcherPriority priority = System.Windows.Threading.DispatcherPriority.Normal)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
                action();
            else
                dispatcher.BeginInvoke(action, priority);
        }

        /// <summary>This machine's first IPv4 address other than loopback; null when it has none.</summary>
        public static string GetLocalIPAddressString()
        {
            foreach (var address in GetLocalIPAddresses())
                if (!System.Net.IPAddress.IsLoopback(address.Address))
                    return address.Address.ToString();
            return null;
        }

        /// <summary>This machine's IPv4 addresses (with their masks), loopback included.</summary>
        public static System.Collections.Generic.List<System.Net.NetworkInformation.UnicastIPAddressInformation> GetLocalIPAddresses()
        {
            var result = new System.Collections.Generic.List<System.Net.NetworkInformation.UnicastIPAddressInformation>();
            foreach (var nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                foreach (var address in nic.GetIPProperties().UnicastAddresses)
                    if (address.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        result.Add(address);
            return result;
        }

        /// <summary>True when the address lies in the subnet of one of the local addresses.</summary>
        public static bool IsInSameSubnet(this System.Collections.Generic.IEnumerable<System.Net.NetworkInformation.UnicastIPAddressInformation> localAddresses, System.Net.IPAddress address)
        {
            byte[] other = address.GetAddressBytes();
            foreach (var local in localAddresses)
            {
                byte[] own = local.Address.GetAddressBytes();
                byte[] mask = local.IPv4Mask != null ? local.IPv4Mask.GetAddressBytes() : new byte[] { 255, 255, 255, 0 };
                bool same = own.Length == other.Length;
                for (int i = 0; same && i < own.Length; i++)
                    same = (own[i] & mask[i]) == (other[i] & mask[i]);
                if (same)
                    return true;
            }
            return false;
        }
        /// <summary>Parses "address:port" (the port may be left out); null when the text is no such end point.</summary>
        public static System.Net.IPEndPoint CreateIPEndPoint(string endPoint)
        {
            if (string.IsNullOrEmpty(endPoint))
                return null;
            int colon = endPoint.LastIndexOf(':');
            int port = 0;
            string host = colon > 0 && endPoint.IndexOf(':') == colon ? endPoint.Substring(0, colon) : endPoint;
            if (host != endPoint && !int.TryParse(endPoint.Substring(colon + 1), out port))
                return null;
            System.Net.IPAddress address;
            return System.Net.IPAddress.TryParse(host, out address) && port >= 0 && port <= 65535 ? new System.Net.IPEndPoint(address, port) : null;
        }
    
        /// <summary>Set once the application has shut down.</summary>
        public static bool ApplicationExited { get; set; }
}
}
