// Stand-in for the NDI library's managed wrapper (outside code): a finder reports the sources announced to
// it in this process (none by default); nothing is discovered on the network.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace NewTek
{
    public static class NDIlib
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct source_t
        {
            public IntPtr p_ndi_name;
            public IntPtr p_url_address;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct find_create_t
        {
            [MarshalAs(UnmanagedType.U1)]
            public bool show_local_sources;
            public IntPtr p_groups;
        }

        private static readonly List<KeyValuePair<string, string>> s_Announced = new List<KeyValuePair<string, string>>();
        // Each finder owns the array it last returned; it is freed on the next query or on destroy.
        private static readonly Dictionary<IntPtr, List<IntPtr>> s_Finders = new Dictionary<IntPtr, List<IntPtr>>();
        private static int s_NextFinder;

        /// <summary>Makes a source (its NDI name, e.g. "HOST (Cam 1)", and its "ip:port" address) known to every finder.</summary>
        public static void announce_source(string ndiName, string urlAddress)
        {
            lock (s_Announced)
            {
                withdraw_source(ndiName);
                s_Announced.Add(new KeyValuePair<string, string>(ndiName, urlAddress));
            }
        }

        /// <summary>The source goes offline: finders stop reporting it.</summary>
        public static void withdraw_source(string ndiName)
        {
            lock (s_Announced)
                s_Announced.RemoveAll(x => x.Key == ndiName);
        }

        public static IntPtr find_create_v2(ref find_create_t p_create_settings)
        {
            lock (s_Announced)
            {
                var instance = new IntPtr(++s_NextFinder);
                s_Finders[instance] = new List<IntPtr>();
                return instance;
            }
        }

        /// <summary>The sources currently announced, as an array of source_t owned by the finder.</summary>
        public static IntPtr find_get_current_sources(IntPtr p_instance, ref uint p_no_sources)
        {
            lock (s_Announced)
            {
                p_no_sources = 0;
                List<IntPtr> owned;
                if (!s_Finders.TryGetValue(p_instance, out owned))
                    return IntPtr.Zero;
                Free(owned);
                if (s_Announced.Count == 0)
                    return IntPtr.Zero;
                int size = Marshal.SizeOf(typeof(source_t));
                IntPtr array = Marshal.AllocHGlobal(size * s_Announced.Count);
                owned.Add(array);
                for (int i = 0; i < s_Announced.Count; i++)
                {
                    var source = new source_t { p_ndi_name = Utf8(s_Announced[i].Key, owned), p_url_address = Utf8(s_Announced[i].Value, owned) };
                    Marshal.StructureToPtr(source, IntPtr.Add(array, i * size), false);
                }
                p_no_sources = (uint)s_Announced.Count;
                return array;
            }
        }

        public static void find_destroy(IntPtr p_instance)
        {
            lock (s_Announced)
            {
                List<IntPtr> owned;
                if (s_Finders.TryGetValue(p_instance, out owned))
                {
                    Free(owned);
                    s_Finders.Remove(p_instance);
                }
            }
        }

        private static IntPtr Utf8(string text, List<IntPtr> owned)
        {
            byte[] bytes = Encoding.UTF8.GetBytes((text ?? string.Empty) + "\0");
            IntPtr p = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, p, bytes.Length);
            owned.Add(p);
            return p;
        }

        private static void Free(List<IntPtr> owned)
        {
            foreach (var p in owned)
                Marshal.FreeHGlobal(p);
            owned.Clear();
        }
    }
}
