using System;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// An interface for controls that have rows!
    /// </summary>
    public interface IHasCrosspointRows
    {
        /// <summary>
        /// Fires when a row has changed its current input.
        /// </summary>
        event EventHandler<CrosspointRowChangedSourceEventArgs> CrosspointSourceChanged;

        /// <summary>
        /// Gets the crosspoint row at the index specified
        /// </summary>
        /// <param name="index">the index of the item we want to retrieve</param>
        /// <returns></returns>
        ICrosspointRow GetRow(int index);

        /// <summary>
        /// gets the current input for the index
        /// </summary>
        /// <param name="rowIndex">the row index</param>
        /// <param name="sourceType">the source type value</param>
        /// <param name="sourceIndex">the source index value</param>
        void GetCrosspointSource(int rowIndex, out int sourceType, out int sourceIndex);

    }
}
