// Stand-in for the NDI library's managed wrapper (outside code): a finder reports the IP sources the NDI runtime
// offers from HKCU\SOFTWARE\NDI\URLs (one subkey a source, as the NDI source manager stores them: its Name and
// URL, unless Enabled is 0 or it has no URL); nothing is discovered on the network.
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

        // Each finder owns the array it last returned; it is freed on the next query or on destroy.
        private static readonly Dictionary<IntPtr, List<IntPtr>> s_Finders = new Dictionary<IntPtr, List<IntPtr>>();
        private static int s_NextFinder;

        /// <summary>The enabled IP sources with a URL stored under HKCU\SOFTWARE\NDI\URLs, in the order of their keys: (name, URL).</summary>
        private static List<KeyValuePair<string, string>> IpSources()
        {
            var sources = new List<KeyValuePair<string, string>>();
            using (var urls = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\NDI\URLs"))
                foreach (var name in (urls?.GetSubKeyNames() ?? new string[0]).OrderBy(n => n, StringComparer.OrdinalIgnoreCase))
                    using (var source = urls.OpenSubKey(name))
                        if (source != null && Convert.ToInt32(source.GetValue("Enabled", 1)) != 0 && !string.IsNullOrEmpty(source.GetValue("URL") as string))
                            sources.Add(new KeyValuePair<string, string>((string)source.GetValue("Name", ""), (string)source.GetValue("URL", "")));
            return sources;
        }

        public static IntPtr find_create_v2(ref find_create_t p_create_settings)
        {
            lock (s_Finders)
            {
                var instance = new IntPtr(++s_NextFinder);
                s_Finders[instance] = new List<IntPtr>();
                return instance;
            }
        }

        /// <summary>The sources currently offered, as an array of source_t owned by the finder.</summary>
        public static IntPtr find_get_current_sources(IntPtr p_instance, ref uint p_no_sources)
        {
            lock (s_Finders)
            {
                p_no_sources = 0;
                List<IntPtr> owned;
                if (!s_Finders.TryGetValue(p_instance, out owned))
                    return IntPtr.Zero;
                Free(owned);
                var sources = IpSources();
                if (sources.Count == 0)
                    return IntPtr.Zero;
                int size = Marshal.SizeOf(typeof(source_t));
                IntPtr array = Marshal.AllocHGlobal(size * sources.Count);
                owned.Add(array);
                for (int i = 0; i < sources.Count; i++)
                {
                    var source = new source_t { p_ndi_name = Utf8(sources[i].Key, owned), p_url_address = Utf8(sources[i].Value, owned) };
                    Marshal.StructureToPtr(source, IntPtr.Add(array, i * size), false);
                }
                p_no_sources = (uint)sources.Count;
                return array;
            }
        }

        public static void find_destroy(IntPtr p_instance)
        {
            lock (s_Finders)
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
