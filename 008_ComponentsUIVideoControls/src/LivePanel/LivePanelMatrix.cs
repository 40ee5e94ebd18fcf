using System;
using System.Collections.Generic;

namespace Components.UI.VideoControls.LivePanel
{
    /// <summary>
    /// The square grid of live panel slots (row-major: slot = row * size + column) with each slot's
    /// column and row span; tells which slots a span covers and how far a slot can span.
    /// </summary>
    public class LivePanelMatrix
    {
        private readonly int m_size;
        private readonly int[] m_columnSpans;
        private readonly int[] m_rowSpans;

        public LivePanelMatrix() : this(LivePanelData.RowMax)
        {
        }

        public LivePanelMatrix(int size)
        {
            m_size = size;
            m_columnSpans = new int[size * size];
            m_rowSpans = new int[size * size];
            for (int i = 0; i < m_columnSpans.Length; i++)
            {
                m_columnSpans[i] = 1;
                m_rowSpans[i] = 1;
            }
        }

        public void SetMatrixSlotColumnSpan(int slot, int span)
        {
            m_columnSpans[slot] = Math.Max(1, span);
        }

        public void SetMatrixSlotRowSpan(int slot, int span)
        {
            m_rowSpans[slot] = Math.Max(1, span);
        }

        /// <summary>The slots (the slot itself first) that a button at the slot with these spans covers, within the grid.</summary>
        public List<int> GetIndexesForSpanningColRow(int slot, int columnSpan, int rowSpan)
        {
            var result = new List<int>();
            int row = slot / m_size, column = slot % m_size;
            for (int r = row; r < Math.Min(m_size, row + Math.Max(1, rowSpan)); r++)
            {
                for (int c = column; c < Math.Min(m_size, column + Math.Max(1, columnSpan)); c++)
                {
                    result.Add(r * m_size + c);
                }
            }

            return result;
        }

        /// <summary>The slots the slot's stored span covers; empty when it spans one cell only.</summary>
        public List<int> GetIndexesForSpanningColRow(int slot)
        {
            if (m_columnSpans[slot] == 1 && m_rowSpans[slot] == 1)
            {
                return new List<int>();
            }

            return GetIndexesForSpanningColRow(slot, m_columnSpans[slot], m_rowSpans[slot]);
        }

        /// <summary>The slots to the right of the slot in its row (what a wider span could take).</summary>
        public List<int> GetIndexesForSpanningCol(int slot)
        {
            var result = new List<int>();
            for (int c = slot % m_size + 1; c < m_size; c++)
            {
                result.Add(slot - slot % m_size + c);
            }

            return result;
        }

        /// <summary>The slots below the slot in its column (what a taller span could take).</summary>
        public List<int> GetIndexesForSpanningRow(int slot)
        {
            var result = new List<int>();
            for (int r = slot / m_size + 1; r < m_size; r++)
            {
                result.Add(r * m_size + slot % m_size);
            }

            return result;
        }
    }
}
