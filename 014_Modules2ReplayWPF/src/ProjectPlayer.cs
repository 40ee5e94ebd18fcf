/*
 * An ordered list of item players for one project. It tracks which item is current on an output,
 * with its camera and a cached HUD label, and passes mark-in and mark-out to that item only.
 * SetCurrentItem moves the output flag from the old current item to the new one with OffOutput and
 * OnOutput. Detach clears the change callbacks, detaches every item and takes the current item off
 * the output. Each instance gets a distinct ID from a static counter.
 */
using System;
using System.Collections.Generic;

using Framework.UI;

namespace Modules2.Replay.WPF
{
    public class ProjectPlayer : List<ItemPlayer>
    {
        #region Constructor
        public ProjectPlayer()
        {
            // The first instance gets ID 1 and each later one the next number.
            m_id = ms_id++;
            StartItemID = 0;
            // double.MinValue is the default start timecode until a caller sets one.
            StartItemTimecode = double.MinValue;
        }

        /// <summary>
        /// The callbacks are cleared first so no listener hears about later changes.
        /// </summary>
        public virtual void Detach(Int32 output)
        {
            // Stop observing
            m_items_added_cb = null;
            m_item_removed_cb = null;
            m_item_moved_cb = null;

            for (Int32 i = 0; i < Count; i++)
            {
                this[i].Detach();
            }

            // The current item stays referenced; only its bit for this output is cleared.
            if (null != m_current_item)
            {
                m_current_item.OffOutput(output);
            }
        }
        #endregion Constructor

        #region Accessor methods
        public Int32 ID => m_id;
        public Int32 CurrentCamera => m_current_item_camera;
        #endregion Accessor methods

        #region Data
        static private Int32 ms_id = 1;
        private Int32 m_id;

        protected ItemPlayer m_current_item;
        /// <summary>
        /// Starts at 0, so a first call with camera 0 does not count as a camera change.
        /// </summary>
        private Int32 m_current_item_camera;
        private string m_current_item_hud_label = "";
        #endregion Data

        #region Callbacks
        #region Delegates
        public delegate void Delegate_ItemsAdded(List<ItemPlayer> items);
        public delegate void Delegate_ItemRemoved(Int32 idx, Int32 count);
        public delegate void Delegate_ItemMoved(Int32 item_id, Int32 from_idx, Int32 to_idx);
        #endregion Delegates

        public Delegate_ItemsAdded m_items_added_cb;
        public Delegate_ItemRemoved m_item_removed_cb;
        public Delegate_ItemMoved m_item_moved_cb;
        #endregion Callbacks

        ///////////////////////////////////////////////////////////////////////
        public Int32 StartItemID { get; set; }
        public double StartItemTimecode { get; set; }
        public virtual double GetDuration()
        {
            double duration = 0;

            for (Int32 i = 0; i < Count; ++i)
            {
                duration += this[i].GetDuration();
            }
            return duration;
        }

        public virtual MusicTrackModel GetMusicTrack()
        {
            return null;
        }

        /// <summary>
        /// The camera is stored even when the item stays the same. A changed b_media_missing with
        /// the same item and camera is not applied.
        /// </summary>
        public void SetCurrentItem(Int32 item_id, Int32 camera, Int32 output, bool b_media_missing)
        {
            bool b_cam_changed = false;
            if (camera != m_current_item_camera)
            {
                b_cam_changed = true;
                m_current_item_camera = camera;
            }

            // Exit early if the ID has not changed
            if (null != m_current_item)
            {
                // For the same item with a new camera, OnOutput runs again and the label is
                // refreshed; with the same camera nothing changes. For a different item, the old
                // one gets OffOutput before the switch.
                if (item_id == m_current_item.ID)
                {
                    if (b_cam_changed)
                    {
                        m_current_item.OnOutput(output, b_media_missing);
                        m_current_item_hud_label = m_current_item.ToHUDString();
                    }
                    return;
                }

                // necessary to dismiss the listeners so that the clip that was painted red no longer is..
                m_current_item.OffOutput(output);
            }

            // Find returns the first item with that ID, or null. With null, no item is on the
            // output and the label is empty.
            m_current_item = Find(i => i.ID == item_id);
            if (null != m_current_item)
            {
                m_current_item.OnOutput(output, b_media_missing);
                m_current_item_hud_label = m_current_item.ToHUDString();
            }
            else
            {
                m_current_item_hud_label = "";
            }
        }

        public ItemPlayer GetCurrentItem()
        {
            return m_current_item;
        }

        public string GetCurrentItemHUDLabel()
        {
            return m_current_item_hud_label;
        }

        /// <summary>
        /// The base version gives offset 0 and reports whether any item is current.
        /// </summary>
        public virtual bool GetCurrentItemOffset(out double offset)
        {
            offset = 0;
            return null != m_current_item;
        }

        public virtual bool MarkIn(Int32 item_id, double time_code)
        {
            // A mark applies only to the current item; any other item_id returns false and changes
            // nothing.
            if (m_current_item == null)
            {
                return false;
            }

            if (item_id != m_current_item.ID)
            {
                return false;
            }
            m_current_item.UpdateIn(time_code);
            return true;
        }

        public virtual bool MarkOut(Int32 item_id, double time_code)
        {
            if (m_current_item == null)
            {
                return false;
            }

            if (item_id != m_current_item.ID)
            {
                return false;
            }
            m_current_item.UpdateOut(time_code);
            return true;
        }
    }
}
