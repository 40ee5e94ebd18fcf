/*
 * Holds one snapshot of DDR playback timing, and a named client with a failure count. Equals
 * decides whether two snapshots match: the elapsed, remaining and duration doubles must agree
 * within 1e-9, and clip index, clip count and the mandatory flag must be identical.
 */
using System;

namespace Components.UI.DDR
{
    public class DdrTcUpdate
    {
        /// <summary>
        /// Fields not set here keep their language defaults: DdrName is null, and the doubles and
        /// PresetIndex are zero.
        /// </summary>
        public DdrTcUpdate()
        {
            ClipIndex = 0;
            NumClips = 0;
            DdrIndex = 0;
            IsMandatory = false;
        }

        public string DdrName { get; set; }
        public int DdrIndex { get; set; }

        public double ClipSecondsElapsed { get; set; }
        public double ClipSecondsRemaining { get; set; }
        public double ClipEmbeddedTimecode { get; set; } // frames at FrameRate after timecodeIn and trimIn have been applied

        public double ClipIn { get; set; }  // timecode of selected clip
        public double ClipOut { get; set; } // timecode of selected clip

        public double FileDurationInSeconds { get; set; }
        public double ClipFrameRate { get; set; }

        public double PlaylistSecondsElapsed { get; set; }
        public double PlaylistSecondsRemaining { get; set; }

        public int ClipIndex { get; set; }
        public int NumClips { get; set; }

        public bool IsMandatory { get; set; }
        public int PresetIndex { get; set; }
        public double PlaySpeed { get; set; }

        /// <summary>
        /// This overload does not override object.Equals. DdrName, DdrIndex, ClipIn, ClipOut,
        /// ClipEmbeddedTimecode, ClipFrameRate, PresetIndex and PlaySpeed are not compared, so
        /// updates differing only in these count as equal.
        /// </summary>
        public bool Equals(DdrTcUpdate otherUpdate)
        {
            // Example: an elapsed time of 10.0 against 10.0000000001 differs by 1e-10 and counts
            // as equal, while a difference of 1e-8 does not.
            const double Precision = 1e-9;
            if ((Math.Abs(this.ClipSecondsElapsed - otherUpdate.ClipSecondsElapsed) > Precision) ||
                (Math.Abs(this.ClipSecondsRemaining - otherUpdate.ClipSecondsRemaining) > Precision) ||
                (Math.Abs(this.PlaylistSecondsElapsed - otherUpdate.PlaylistSecondsElapsed) > Precision) ||
                (Math.Abs(this.PlaylistSecondsRemaining - otherUpdate.PlaylistSecondsRemaining) > Precision) ||
                (Math.Abs(this.FileDurationInSeconds - otherUpdate.FileDurationInSeconds) > Precision) ||
                (this.ClipIndex != otherUpdate.ClipIndex) ||
                (this.NumClips != otherUpdate.NumClips) ||
                (this.IsMandatory != otherUpdate.IsMandatory))
            {
                return false;
            }
            return true;
        }
    }

    public class DdrTcClient
    {
        public String Name { get; set; }
        public int NumFailures { get; set; }

        public DdrTcClient(string name)
        {
            Name = name;
            NumFailures = 0;
        }
    }
}
