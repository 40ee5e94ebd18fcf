using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// A standard interface for VU meters
    /// 
    /// An IVUControl implements functionality behind the scenes to aggregate multiple calls to update values and
    /// causes a refresh when updates are ready to be refreshed.
    /// </summary>
    public interface IVUControl
    {
        /// <summary>
        /// Updates are aggregated and drawn on a later UpdateRender call.
        /// </summary>
        void UpdateVU(int index, double value);

        // VUControl public methods:
        void AddSlave(IVUControl slave);
        /// <summary>
        /// Slaves are added and removed in pairs with AddSlave.
        /// </summary>
        void RemoveSlave(IVUControl slave);
        void ClearSlaves();
        bool IsSlave { get; set; }

        // methods primarily used by MasterSlaveRenderClock
        int UpdateRender();
        void ClearVU();
    }
}
