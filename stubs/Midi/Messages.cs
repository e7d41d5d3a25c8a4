// Stand-in for the MIDI library the program names (namespace Midi): the messages an InputDevice
// raises, each with its device and what NAudio's MidiIn gives for it.
namespace Midi
{
    public record NoteOnMessage(InputDevice Device, Channel Channel, Pitch Pitch, int Velocity);

    public record NoteOffMessage(InputDevice Device, Channel Channel, Pitch Pitch, int Velocity);

    public record ControlChangeMessage(InputDevice Device, Channel Channel, Control Control, int Value);

    public record PitchBendMessage(InputDevice Device, Channel Channel, int Value);

    public record ProgramChangeMessage(InputDevice Device, Channel Channel, int Program);

    public record SysExMessage(InputDevice Device, byte[] Data);
}
