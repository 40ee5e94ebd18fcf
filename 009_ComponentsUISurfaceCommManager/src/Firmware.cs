/*
 * Plain settable data holder pairing a firmware type with a file path and an integer version.
 */
using System;

namespace Components.UI.SurfaceCommManager
{
    public class Firmware
    {
        public FirmwareType FirmwareType { get; set; }
        public string Path { get; set; }
        public int Version { get; set; }
    }
}
