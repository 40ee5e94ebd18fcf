/*
 * Keeps the ProjectPlayer list in step with a PlaylistModel by handling its CollectionChanged
 * events. On Add, new PlayListItems are wrapped in PlayListItemPlayers. On Remove, players are
 * detached and dropped, and on Move one player is relocated. Each case calls the matching
 * callback. Duration and music track come from the model, and successful marks make the model
 * recompute end times.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Modules2.Replay.WPF
{
    public class ProjectPlayerPlaylist : ProjectPlayer
    {
        private PlaylistModel m_pl;

        public ProjectPlayerPlaylist(PlaylistModel pl)
        {
            m_pl = pl;
            // Removed again in Detach. Until then every model change edits this list.
            m_pl.CollectionChanged += pl_CollectionChanged;
        }

        public override void Detach(Int32 output)
        {
            m_pl.CollectionChanged -= pl_CollectionChanged;
            base.Detach(output);
        }

        public override double GetDuration()
        {
            return m_pl.GetDuration();
        }

        public override MusicTrackModel GetMusicTrack()
        {
            return m_pl.MusicTrack;
        }

        public override bool GetCurrentItemOffset(out double offset)
        {
            offset = 0;
            Int32 index = -1;

            if (null != m_current_item)
            {
                // The current item is found by ID. Its offset is the EndTime of the playlist entry
                // before it, so index 2 reads m_pl[1].EndTime and the first item keeps 0. This
                // relies on the list and the model sharing the same order.
                for (Int32 i = 0; (-1 == index) && (i < Count); ++i)
                {
                    if (m_current_item.ID == this[i].ID)
                    {
                        index = i;
                    }
                }
            }

            if (0 < index)
            {
                offset = m_pl[index - 1].EndTime;
            }

            return (-1 != index);
        }

        public override bool MarkIn(Int32 item_id, double time_code)
        {
            bool res = base.MarkIn(item_id, time_code);
            if (res)
            {
                // End times are recomputed from index 0, and only when the base call accepted the
                // mark.
                m_pl.UpdateEndsAt(0);
            }

            return res;
        }

        public override bool MarkOut(Int32 item_id, double time_code)
        {
            bool res = base.MarkOut(item_id, time_code);
            if (res)
            {
                // Same recompute after a successful mark-out.
                m_pl.UpdateEndsAt(0);
            }

            return res;
        }

        public void pl_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            if (NotifyCollectionChangedAction.Add == e.Action)
            {
                List<ItemPlayer> new_items = new List<ItemPlayer>();
                for (Int32 i = 0; i < e.NewItems.Count; ++i)
                {
                    new_items.Add(new PlayListItemPlayer((PlayListItem)e.NewItems[i]));
                }

                // Inserting at the model's starting index keeps positions aligned with the model.
                InsertRange(e.NewStartingIndex, new_items);
                m_items_added_cb?.Invoke(new_items);
            }
            else if (NotifyCollectionChangedAction.Remove == e.Action)
            {
                for (Int32 i = 0; i < e.OldItems.Count; ++i)
                {
                    // Removed players are detached first, so their items stop raising events into
                    // them.
                    this[e.OldStartingIndex + i].Detach();
                }
                RemoveRange(e.OldStartingIndex, e.OldItems.Count);
                m_item_removed_cb?.Invoke(e.OldStartingIndex, e.OldItems.Count);
            }
            else if (NotifyCollectionChangedAction.Move == e.Action)
            {
                // Only the single item at OldStartingIndex is moved.
                ItemPlayer temp = this[e.OldStartingIndex];
                RemoveAt(e.OldStartingIndex);
                Insert(e.NewStartingIndex, temp);

                if (null != m_item_moved_cb)
                {
                    m_item_moved_cb.Invoke(temp.ID, e.OldStartingIndex, e.NewStartingIndex);
                }
            }
        }
    }
}
