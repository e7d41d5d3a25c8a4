using Midi;
using Newtonsoft.Json;

namespace LaunchPadForOBS_5
{
    //A mapped key of a pad: a MIDI note (Pitch and Channel), or a control number or web pad key in MidiConfigString
    public class PadKey
    {
        public Pitch Pitch { get; set; }
        public Channel Channel { get; set; }
        public string MidiConfigString { get; set; }

        //the input the key was pressed on while mapping; not written to Pads.conf
        [JsonIgnore]
        public InputDevice Device { get; set; }

        public PadKey()
        {
        }

        public PadKey(Pitch pitch, Channel channel, string midiConfigString)
        {
            Pitch = pitch;
            Channel = channel;
            MidiConfigString = midiConfigString;
        }
    }
}
