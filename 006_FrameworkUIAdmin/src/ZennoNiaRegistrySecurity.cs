/*
 * Lazily builds one RegistrySecurity on first call and caches it in a static field. It holds a
 * single rule allowing the Everyone group read and write key rights, inherited by subkeys, and
 * every later call returns that same instance.
 */
using Microsoft.Win32;
using System.Security.AccessControl;

namespace Framework.UI.Admin
{
    public class ZennoNiaRegistrySecurity
    {   
        private static RegistrySecurity m_RegistrySecurity;

        public static RegistrySecurity GetZennoNiaRegistrySecurity()
        {
            if (m_RegistrySecurity == null)
            {
                m_RegistrySecurity = new RegistrySecurity();
                RegistryAccessRule accessRule = new RegistryAccessRule(
                    @"Everyone",
                    RegistryRights.ReadKey | RegistryRights.WriteKey,
                    InheritanceFlags.ContainerInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow);

                m_RegistrySecurity.AddAccessRule(accessRule);
            }

            return m_RegistrySecurity;
        }
    }
}
