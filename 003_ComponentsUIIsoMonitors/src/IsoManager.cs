using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using SessionHandler = Components.UI.Config.SessionHandler;

namespace Components.UI.IsoMonitors
{
    /// <summary>
    /// The window that lays out the monitor tiles.
    /// </summary>
    public interface IIsoMonitorsHost
    {
        /// <summary>Lays the monitors out again after their sizes changed.</summary>
        void ProcessMonitorsSizeChange();
    }

    /// <summary>
    /// Base of the managers that fill an area with monitor tiles.
    /// </summary>
    public class IsoManager
    {
        /// <summary>How many switcher monitors of the current layout are still to load.</summary>
        protected int m_MonitorsToLoad;

        /// <summary>The main window, which lays out the monitors.</summary>
        protected IIsoMonitorsHost m_Parent => Application.Current?.MainWindow as IIsoMonitorsHost;

        /// <summary>While a splitter between monitors is dragged, the monitors follow its sizes.</summary>
        protected void OnGridSplitterDragDelta(object sender, DragDeltaEventArgs e)
        {
            m_Parent?.ProcessMonitorsSizeChange();
        }
    }

    /// <summary>
    /// One of a manager's layout slots ("a", "b", …): the layout template it shows, kept in the
    /// session, and the data of its monitor tiles.
    /// </summary>
    public class Slot
    {
        private readonly string m_ManagerName;

        public Slot(string name, string managerName)
        {
            Name = name;
            m_ManagerName = managerName;
        }

        public string Name { get; }

        public string DisplayName => Name.ToUpper();

        /// <summary>Prefix of everything the slot keeps in the session, unique per manager.</summary>
        public string SavePrefix => m_ManagerName + "_" + Name + "_";

        public string TemplateKey
        {
            get
            {
                string key = SessionHandler.GetSessionHandler().GetAttribute(SavePrefix + "template", "workspaces");
                return string.IsNullOrEmpty(key) ? null : key;
            }
            set { SessionHandler.GetSessionHandler().SetAttribute(SavePrefix + "template", value ?? "", "workspaces"); }
        }

        public ObservableCollection<IsoMonitorData> IsoDataList { get; set; }
    }
}
