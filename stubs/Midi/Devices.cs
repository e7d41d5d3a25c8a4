// Stand-in for the MIDI library the program names (namespace Midi): input and output devices
// that hand on to NAudio's MidiIn and MidiOut (winmm.dll, so they open devices on Windows only).
using NAudio.Midi;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Midi
{
    public class InputDevice
    {
        public static List<InputDevice> InstalledDevices { get; private set; } = new List<InputDevice>();

        public event Action<NoteOnMessage> NoteOn;
        public event Action<NoteOffMessage> NoteOff;
        public event Action<ControlChangeMessage> ControlChange;
        public event Action<PitchBendMessage> PitchBend;
        public event Action<ProgramChangeMessage> ProgramChange;
        //NAudio's MidiIn delivers no sysex, so this is never raised
        public event Action<SysExMessage> SysEx;

        //the MidiIn index of the device
        public int deviceId;
        public string Name { get; }
        private MidiIn midiIn;

        private InputDevice(int deviceId, string name)
        {
            this.deviceId = deviceId;
            Name = name;
        }

        public static void UpdateInstalledDevices()
        {
            InstalledDevices = Enumerable.Range(0, MidiIn.NumberOfDevices).Select(i => new InputDevice(i, MidiIn.DeviceInfo(i).ProductName)).ToList();
        }

        public void Open()
        {
            midiIn = new MidiIn(deviceId);
            midiIn.MessageReceived += MidiIn_MessageReceived;
        }

        /// <summary>
        /// This stub ignores the clock and its messages carry no time; midi-dot-net stamps incoming
        /// messages with the clock's time when a clock is given.
        /// </summary>
        public void StartReceiving(Clock clock)
        {
            midiIn.Start();
        }

        private void MidiIn_MessageReceived(object sender, MidiInMessageEventArgs e)
        {
            var channel = (Channel)(e.MidiEvent.Channel - 1);
            switch (e.MidiEvent)
            {
                case NoteOnEvent note:
                    NoteOn?.Invoke(new NoteOnMessage(this, channel, (Pitch)note.NoteNumber, note.Velocity));
                    break;
                //a NoteOn of velocity 0 arrives as a plain NoteEvent too
                case NoteEvent note when note.CommandCode != MidiCommandCode.KeyAfterTouch:
                    NoteOff?.Invoke(new NoteOffMessage(this, channel, (Pitch)note.NoteNumber, note.Velocity));
                    break;
                case ControlChangeEvent control:
                    ControlChange?.Invoke(new ControlChangeMessage(this, channel, (Control)(int)control.Controller, control.ControllerValue));
                    break;
                case PitchWheelChangeEvent pitchWheel:
                    PitchBend?.Invoke(new PitchBendMessage(this, channel, pitchWheel.Pitch));
                    break;
                case PatchChangeEvent patch:
                    ProgramChange?.Invoke(new ProgramChangeMessage(this, channel, patch.Patch));
                    break;
            }
        }
    }

    public class OutputDevice
    {
        public static List<OutputDevice> InstalledDevices { get; private set; } = new List<OutputDevice>();

        public string Name { get; }
        private readonly int deviceId;
        private MidiOut midiOut;

        public bool IsOpen
        {
            get { return midiOut != null; }
        }

        private OutputDevice(int deviceId, string name)
        {
            this.deviceId = deviceId;
            Name = name;
        }

        public static void UpdateInstalledDevices()
        {
            InstalledDevices = Enumerable.Range(0, MidiOut.NumberOfDevices).Select(i => new OutputDevice(i, MidiOut.DeviceInfo(i).ProductName)).ToList();
        }

        public void Open()
        {
            midiOut = new MidiOut(deviceId);
        }

        public void SendNoteOn(Channel channel, Pitch pitch, int velocity)
        {
            midiOut.Send(MidiMessage.StartNote((int)pitch, velocity, (int)channel + 1).RawData);
        }

        public void SendControlChange(Channel channel, Control control, int value)
        {
            midiOut.Send(MidiMessage.ChangeControl((int)control, value, (int)channel + 1).RawData);
        }

        public void SendSysEx(byte[] data)
        {
            midiOut.SendBuffer(data);
        }
    }

    //The tempo the input is started with; NAudio's MidiIn keeps its own time
    public class Clock
    {
        public float BeatsPerMinute { get; }

        public Clock(float beatsPerMinute)
        {
            BeatsPerMinute = beatsPerMinute;
        }
    }
}
