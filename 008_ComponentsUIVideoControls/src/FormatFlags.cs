/*
 * A Flags enum of video formats, where each value is a single bit from 0x1 to 0x20000, so formats
 * combine with bitwise OR and are tested with a mask or HasFlag. For example, Hd1080p | Hd720p is
 * 0x8 | 0x40, which is 0x48.
 */
using System;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Enumerates the different formats supported by Mosaic.
    /// </summary>
    [Flags]
    public enum FormatFlags
    {
        FourKp60 = 0x1,
        FourKp30 = 0x2,
        Hd1080p60 = 0x4,
        Hd1080p = 0x8,
        Hd1080p24 = 0x10,
        Hd1080i = 0x20,
        Hd720p = 0x40,
        Hd720p30 = 0x80,
        Hd720p24 = 0x100,
        Sd43 = 0x200,
        Sd = 0x400,
        Hd1080psf30 = 0x800,
        Hd1080psf24 = 0x1000,
        Hd1440p = 0x2000,
        Uhd3840x1080p = 0x4000,
        Uhd1920x2160p = 0x8000,
        Uhd3840x2880p60 = 0x10000,
        Uhd3840x2880p30 = 0x20000
    }
}
