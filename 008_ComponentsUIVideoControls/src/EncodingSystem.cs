using System.Text;

namespace Components.UI.VideoControls
{
    public enum EncodingSystem
    {
        //Encoding* Synchronized with enum IOEncodingSystem in layersAdapter.h
        Pal, // = 0,
        /// <summary>
        /// Order fixes the values 0..3 to match IOEncodingSystem. Reordering breaks that sync.
        /// </summary>
        Ntsc, // = 1,
        NtscJ, // = 2,
        NtscO, // = 3
    }
}
