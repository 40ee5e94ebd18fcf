// Stand-in for the versions library's build number (outside code): the running program's version.
using System.Reflection;

namespace Framework.Versions
{
    public static class BuildNumber
    {
        public static string GetBuildNumber()
        {
            Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            return assembly.GetName().Version.ToString();
        }
    }
}
