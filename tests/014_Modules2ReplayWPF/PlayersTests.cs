/*
 * Replay players. A playlist player mirrors its PlaylistModel through adds, inserts, moves and
 * removals and reports them through callbacks; the current item drives HUD text, output bits,
 * offsets and marks; clip players set output and missing-media bits and camera angles; and
 * keyframe edits can be cached, restored or kept.
 */
using System.Collections.Generic;
using System.Linq;
using Modules2.Replay.WPF;
using Xunit;

namespace Tests
{
    public class ReplayPlayersTests
    {
        private static PlayListItem Item(string id, double inTc, double outTc)
        {
            return new PlayListItem(id, "", inTc, outTc);
        }

        private static List<PlayListItem> Items(ProjectPlayer player)
        {
            // Reads the wrapped item out of each player so the order can be compared with the
            // playlist's.
            return player.Select(p => ((PlayListItemPlayer)p).m_item).ToList();
        }

        [Fact]
        public void PlaylistPlayerStaysAlignedWithItsPlaylist()
        {
            var pl = new PlaylistModel();
            var player = new ProjectPlayerPlaylist(pl);
            int added = 0, removed = -1, movedFrom = -1;
            player.m_items_added_cb = items => added += items.Count;
            player.m_item_removed_cb = (idx, count) => removed = idx;
            player.m_item_moved_cb = (id, from, to) => movedFrom = from;

            PlayListItem a = Item("1-1", 0, 2), b = Item("2-1", 0, 3), c = Item("3-1", 1, 2);
            pl.Add(a);
            pl.Add(b);
            // Inserting c at 0 gives [c, a, b]; the add callback sees three items in total.
            pl.Insert(0, c);
            Assert.Equal(pl.ToList(), Items(player));
            Assert.Equal(3, added);

            // Moving index 0 to 2 gives [a, b, c], and the move callback gets the old index 0.
            pl.Move(0, 2);
            Assert.Equal(pl.ToList(), Items(player));
            Assert.Equal(0, movedFrom);

            pl.RemoveAt(1);
            Assert.Equal(new[] { a, c }, Items(player));
            Assert.Equal(1, removed);
            // a runs 0 to 2 and c runs 1 to 2, so the remaining duration is 2 + 1 = 3.
            Assert.Equal(3, pl.GetDuration());
        }

        [Fact]
        public void CurrentItemMarksAndOutputBits()
        {
            var pl = new PlaylistModel();
            var player = new ProjectPlayerPlaylist(pl);
            PlayListItem a = Item("1-1", 0, 4), b = Item("2-1", 0, 6);
            a.Name = "Goal";
            pl.Add(a);
            pl.Add(b);

            player.SetCurrentItem(player[0].ID, 0, 1, false);
            Assert.Equal("1-1: Goal", player.GetCurrentItemHUDLabel());
            Assert.True(a.IsOnOutput(1));

            player.SetCurrentItem(player[1].ID, 0, 1, true);
            Assert.False(a.IsOnOutput(1));
            // Output n sets bit 1 << n, so output 1 gives 2; the true argument adds the
            // media-missing mask.
            Assert.Equal(2 | PlayListItem.GetMediaMissingMask(), b.State);
            Assert.True(player.GetCurrentItemOffset(out double offset));
            // The offset is the length of the items before b: a runs 0 to 4, so 4.
            Assert.Equal(4, offset);

            Assert.False(player.MarkIn(player[0].ID, 1));
            Assert.True(player.MarkOut(player[1].ID, 3));
            // Only the current item accepts marks; marking out at 3 puts b's end at offset 4 + 3 =
            // 7.
            Assert.Equal(7, b.EndTime);

            player.SetCurrentItem(-5, 0, 1, false);
            Assert.Null(player.GetCurrentItem());
            Assert.Equal("", player.GetCurrentItemHUDLabel());
            // With no current item, marking b is refused as well.
            Assert.False(player.MarkIn(player[1].ID, 1));
        }

        [Fact]
        public void ClipPlayerMasksAndCameraAngle()
        {
            var file = new Clip(1, 2, "a.mov", 0, 5, 5);
            var filePlayer = new ClipPlayer(file);
            filePlayer.OnOutput(2, true);
            Assert.Equal(4 | Clip.GetFileMissingMask(), file.State);
            filePlayer.OnOutput(2, false);
            Assert.Equal(4, file.State);
            filePlayer.UpdateCameraAngle(3);
            // A file clip ignores the angle change and reports -1.
            Assert.Equal(-1, filePlayer.GetCameraAngle());
            filePlayer.OffOutput(2);
            Assert.Equal(0, file.State);

            var native = new Clip(1, 3, null, 0, 5, 5);
            var nativePlayer = new ClipPlayer(native, 1);
            nativePlayer.OnOutput(0, true);
            // For a native clip the missing mask follows the player's input, here 1; output 0 sets
            // bit 1.
            Assert.Equal(1 | Clip.GetInputMissingMask(1), native.State);
            nativePlayer.UpdateCameraAngle(4);
            Assert.Equal(4, nativePlayer.GetCameraAngle());
            native.Aliases[4] = "Wide";
            // Angle 4 is shown as 5 in the HUD, followed by the alias stored at that angle.
            Assert.Equal("1-3-5: Wide", nativePlayer.ToHUDString());

            var item = Item("12-3", 0, 1);
            new PlayListItemPlayer(item).UpdateCameraAngle(0);
            // The angle becomes the ID's last part plus one, so angle 0 turns "12-3" into "12-1".
            Assert.Equal("12-1", item.ID);
            Assert.Equal(0, item.RecordedDesc.m_input_no);
        }

        [Fact]
        public void KeyframeEditsAreSavedOrDiscarded()
        {
            var clip = new Clip(1, 1, null, 0, 10, 10);
            clip.AddKeyframe(new PtzKeyframe { Timecode = 1, Angle = 0 });

            KeyframeController.Cache(clip);
            clip.AddKeyframe(new PtzKeyframe { Timecode = 2, Angle = 0 });
            clip.AddKeyframe(new PtzKeyframe { Timecode = 3, Angle = 1 });
            // Restoring reverts to the snapshot, dropping both keyframes added since.
            KeyframeController.RestoreCache(clip, KeyframeController.AllAngles);
            Assert.Equal(new double[] { 1 }, clip.GetKeyframes().Select(k => k.Timecode));

            KeyframeController.Cache(clip);
            clip.AddOrUpdateKeyframe(new PtzKeyframe { Timecode = 1, Angle = 0, Zoom = 0.5 }, true);
            // After DumpCache, a restore no longer undoes the update.
            KeyframeController.DumpCache(clip);
            KeyframeController.RestoreCache(clip, KeyframeController.AllAngles);
            Assert.Equal(0.5, clip.GetKeyframes().Single().Zoom);

            clip.AddKeyframe(new PtzKeyframe { Timecode = 4, Angle = 2 });
            // Clearing angle 0 keeps the keyframe on angle 2.
            clip.ClearAllKeyFrames(0);
            Assert.Equal(2, clip.GetKeyframes().Single().Angle);
        }
    }
}
