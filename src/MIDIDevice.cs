using Midi;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;

namespace LaunchPadForOBS_5
{   //This class represents either a virtual or a physical launchpad
    /// <summary>
    /// Physical devices forward MIDI input through events; virtual devices have no MIDI pair and
    /// raise colour requests for their on-screen buttons instead.
    /// </summary>
    public class MidiDevice : INotifyPropertyChanged
    {
        //These are events that get raised when a launchpad is pressed. Data wrangler binds methods to these events
        public event EventHandler<NoteOnMessage> NoteOn;
        public event EventHandler<ControlChangeMessage> ControlChange;
        public event EventHandler<String> VirtualButtonPress;
        public event EventHandler<ColorRequest> RequestSetVirtualButtonColor;

        //Notify the UI if a Property has changed
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        //Name of the physical launchpad.
        private string name;

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
                OnPropertyChanged();
            }
        }

        //The id of the input device
        public String InputDeviceID
        {
            get;
            set;
        }

        //Wether the Launchpad is active or not
        private bool active = true;

        public bool Active
        {
            get
            {
                return active;
            }

            set
            {
                active = value;
                OnPropertyChanged();
            }
        }

        //Check if the Launchpad should be "ignored" (e.g. you do not want to use it for this tool)
        private bool ignored = false;

        public bool Ignored
        {
            get
            {
                return ignored;
            }

            set
            {
                ignored = value;
                // Ignoring a pad also deactivates it, so SetButtonColor stops sending to it; clearing
                // Ignored makes it active again.
                Active = !value;
                OnPropertyChanged();
            }
        }

        //Check if the device is a web device. 
        bool isWeb;

        public bool IsWeb
        {
            get
            {
                return isWeb;
            }
        }

        //check if the device is a virtual device
        bool isVirtual;

        public bool IsVirtual
        {
            get
            {
                return isVirtual;
            }
        }

        //nickname of the device, similar to obs scene name
        string nickname;

        public string NickName
        {
            get
            {
                return nickname;
            }

            set
            {
                nickname = value;
                OnPropertyChanged();
            }
        }

        //button mapping for the device
        private Dictionary<string, PadKey[,]> buttonMapping = new Dictionary<string, PadKey[,]>();

        public Dictionary<string, PadKey[,]> ButtonMapping
        {
            get
            {
                return buttonMapping;
            }

            set
            {
                buttonMapping = value;
                OnPropertyChanged();
            }
        }

        public ConfigManager ConfigManager = new ConfigManager();

        //holds the midi input and output device of a physical launchpad
        public MidiInputOutputDevicePair MidiInputOutputDevicePair { get; set; }

        //Dictionary that holds the mappings from Colors to Velocity
        public Dictionary<Color, int> ColorPitchDic = new Dictionary<Color, int>();
        /// <summary>
        /// For a physical device the pair must be non-null: events are hooked before Start so no
        /// message is missed. Virtual devices get the Default colour map here; physical ones get
        /// theirs from MidiWrapper afterwards.
        /// </summary>
        public MidiDevice(String name, MidiInputOutputDevicePair midiInputOutputDevicePair,bool isVirtual = false,bool isWeb = false)
        {
            this.Name = name;
            this.NickName = name;
            this.isVirtual = isVirtual;
            this.isWeb = isWeb;
            if(!isVirtual) //normal default
            {
                this.MidiInputOutputDevicePair = midiInputOutputDevicePair;
                midiInputOutputDevicePair.NoteOn += MidiInputOutputDevicePair_NoteOn;
                midiInputOutputDevicePair.ControlChange += MidiInputOutputDevicePair_ControlChange;
                this.InputDeviceID = midiInputOutputDevicePair.InputDevice.deviceId.ToString();
                // The PadControl is built but not kept here.
                new PadControl(this, new System.Windows.Controls.ContextMenu());
                midiInputOutputDevicePair.Start();
            }
            else //If the device is virutal it will resolve to the default dictionary
            {
                ColorPitchDic = MidiWrapper.StandartColorPitchDics["Default"];
            }
        }

        private void MidiInputOutputDevicePair_ControlChange(object sender, ControlChangeMessage e)
        {
            ControlChange?.Invoke(this, e);
        }

        //If a noteon event is raised forward
        private void MidiInputOutputDevicePair_NoteOn(object sender, NoteOnMessage e)
        {
            NoteOn?.Invoke(this, e);
        }

        //sets the color of a phyical button
        public void SetButtonColor(Channel channel, Pitch pitch, Color color,bool Blinking = false)
        {
            if(active)
            {
                MidiInputOutputDevicePair.SetColor(channel, pitch, ColorToVelocity(color));
            }
        }

        //sets the color of a virtual button
        public void SetButtonColor(Channel channel,string ConfigString, Color color,bool Blinking = false)
        {
            // For physical devices ConfigString must hold an integer control number;
            // Convert.ToInt32 throws otherwise.
            if (active)
            {
                if(isVirtual)
                {
                    SetVirtualButtonColor(channel, ConfigString, color, Blinking);
                }
                else
                {
                    MidiInputOutputDevicePair.SetColor(channel, (Control) (Convert.ToInt32(ConfigString)), ColorToVelocity(color));
                }
                
            }
        }
        void SetVirtualButtonColor(Channel channel, string ConfigString, Color color,bool blinking = false)
        {
            RequestSetVirtualButtonColor?.Invoke(this, new ColorRequest(channel, ConfigString, color,blinking));

        }

        public void ButtonPress(string button)
        {
            VirtualButtonPress?.Invoke(this, button);
        }

        //load a function config for the device
        public void LoadFunctionConfig(String path)
        {
            ConfigManager.Load(path);
        }

        //get the velocity a color is mapped to
        private int ColorToVelocity(Color color)
        {
            return ColorPitchDic[color];
        }

        
    }

    public class ColorRequest
    {
        public Channel Channel;
        public Pitch Pitch;
        public Color Color;
        public bool Blinking;
        public string ConfigString;

        public ColorRequest(Channel channel, String configString, Color color,bool blinking = false)
        {
            Channel = channel;
            ConfigString = configString;
            Color = color;
            Blinking = blinking;
        }
        
    }

    public class MidiInputOutputDevicePair
    {
        public event EventHandler<NoteOnMessage> NoteOn;
        public event EventHandler<ControlChangeMessage> ControlChange;

        public InputDevice InputDevice { get; set; }
        public OutputDevice OutputDevice { get; set; }

        //opens the midi devices and registeres callback methods
        public void Start()
        {
            InputDevice.Open();
            InputDevice.StartReceiving(new Clock(1000));
            InputDevice.ControlChange += On_ControlChange;
            InputDevice.NoteOn += On_InputDevice_NoteOn;
            InputDevice.NoteOff += On_NoteOff;
            InputDevice.PitchBend += On_PitchBend;
            InputDevice.ProgramChange += On_ProgramChange;
            InputDevice.SysEx += On_SysEx;
            if (!OutputDevice.IsOpen)
            {
                OutputDevice.Open();
            }
            //special handling for lpminimk3 since it requires sysex for programm mode
            if (OutputDevice.Name.Contains("LPMiniMK3 MIDI"))
            {
                OutputDevice.SendSysEx(new byte[] { 0x90, 0x0b, 0x05 });
            }
        }

        private void On_ControlChange(ControlChangeMessage msg)
        {
            ControlChange?.Invoke(this, msg);
        }
        private void On_InputDevice_NoteOn(NoteOnMessage msg)
        {
            NoteOn?.Invoke(this, msg);
        }
        private void On_NoteOff(NoteOffMessage msg)
        {
        }
        private void On_PitchBend(PitchBendMessage msg) { }
        private void On_SysEx(SysExMessage msg) { }
        private void On_ProgramChange(ProgramChangeMessage msg) { }


        //overwrite the color of a button(The mk3 has a rgb mode that can be activated through sysex messages)
        public void SetColor(Channel channel, Pitch Pitch,int velocity)
        {
            OutputDevice.SendNoteOn(channel, Pitch, velocity);
            OutputDevice.SendSysEx(new byte[] { 240, 0, 32, 41, 2, 13, 3, 0, (byte)Pitch, (byte)velocity,247 });
        }
        //overwrite the color of a button(The mk3 has a rgb mode that can be activated through sysex messages)
        public void SetColor(Channel channel, Control control, int velocity)
        {
            OutputDevice.SendControlChange(channel, control, velocity);
            OutputDevice.SendSysEx(new byte[] { 240, 0, 32, 41, 2, 13, 3, 0, (byte)control, (byte)velocity, 247 });
        }
    }
}
