using Midi;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace LaunchPadForOBS_5
{   //Wrapper class for the underlying compiled MIDI library. Bassically it pairs the midi inputs with their outputs
    public class MidiWrapper
    {
        //This property holds a list of all midi devices
        public ObservableCollection<MidiDevice> MidiDevices { get; set; } = new ObservableCollection<MidiDevice>();
        //Default colorvelocity maps.
        public static Dictionary<String, Dictionary<Color, int>> StandartColorPitchDics = new Dictionary<string, Dictionary<Color, int>>()
        {
            { "Default", new Dictionary<Color, int>() { { Colors.Green, 100 }, { Colors.Yellow, 127 }, { Colors.Red, 70 }, { Colors.Gray, 000 } } },
            { "Launchpad Mini", new Dictionary<Color, int>() { { Colors.Green, 100 }, { Colors.Yellow, 127 }, { Colors.Red, 70 }, { Colors.Gray, 000 } } },
            { "Launchpad Mk2", new Dictionary<Color, int>() { { Colors.Green, 100 }, { Colors.Yellow, 127 }, { Colors.Red, 80 }, { Colors.Gray, 000 } } },
            { "MIDIIN2 (LPMiniMK3 MIDI)", new Dictionary<Color, int>() { { Colors.Green, 122 }, { Colors.Yellow, 126 }, { Colors.Red, 120 }, { Colors.Gray, 000 } } },
        };
        public MidiWrapper()
        {

        }
        //updates the existing midi devices
        public void Setup()
        {
            GetAllMidiDevices();
        }

        //updates the existing midi devices
        public void GetAllMidiDevices()
        {
            Midi.InputDevice.UpdateInstalledDevices();
            Midi.OutputDevice.UpdateInstalledDevices();

            var inputs = Midi.InputDevice.InstalledDevices;
            var outputs = Midi.OutputDevice.InstalledDevices;
            foreach (var inputDevice in inputs)
            {
                MidiInputOutputDevicePair io = new MidiInputOutputDevicePair();
                io.InputDevice = inputDevice;
                // Pairs each input with the first output whose name equals, contains or is
                // contained in the input name; an input that no output matches is no pad.
                io.OutputDevice = outputs.FirstOrDefault(dev => dev.Name == inputDevice.Name || dev.Name.Contains(inputDevice.Name) || inputDevice.Name.Contains(dev.Name));
                if (io.OutputDevice == null)
                {
                    continue;
                }
                //add only if its not in the list
                if (MidiDevices.Count(md => md.Name == inputDevice.Name) == 0)
                {
                    MidiDevice device = new MidiDevice(inputDevice.Name, io);
                    // A device whose name has no specific colour map falls back to Default.
                    if (StandartColorPitchDics.ContainsKey(inputDevice.Name))
                    {
                        device.ColorPitchDic = StandartColorPitchDics[inputDevice.Name];
                    }
                    else
                    {
                        device.ColorPitchDic = StandartColorPitchDics["Default"];
                    }
                    MidiDevices.Add(device);
                }
            }
            //remove the ones that aren't in the list
            for (int i = MidiDevices.Count - 1; i >= 0; i--)
            {
                if (!inputs.Any(d => d.Name == this.MidiDevices[i].Name))
                {
                    MidiDevices.RemoveAt(i);
                }
            }
        }



    }
}
