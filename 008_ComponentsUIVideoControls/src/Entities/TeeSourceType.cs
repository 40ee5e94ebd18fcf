namespace Components.UI.VideoControls.Entities
{
    /// <summary>
    /// Enumeration of all available sources/destinations for the intercom telnet
    /// router
    /// </summary>
    public enum TeeSourceType
    {
        undefined = 0, // needs to be 0
        
        /// <summary>
        /// Later members count up from 2, so net is 3 and ddr is 4. Inserting a member shifts every
        /// value after it.
        /// </summary>
        input = 1,
        hardware_input = 2,
        net,
        ddr,
        sound,
        effects,
        frmbr,
        record,

        output,
        output_clone,
        output_hdmi,
        output_network,

        audio,
        audiomixer,

        tcpip,
        tcpip_preview,

        nle_a,
        nle_b,

        // some purde presentation intercom 
        ext_output_audio,
        ext_output_audio_ddr,
        ext_output_audio_sound,
        ext_output_audio_effects,

        // stringers
        black,

        Monitor

    }
}
