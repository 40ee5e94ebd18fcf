using System.Windows;

namespace Modules.UI
{
    /// <summary>The main program's application; its start (creating TCHDLive) is written with issue 9.</summary>
    public partial class App : Application
    {
    }
}
