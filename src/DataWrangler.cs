/*
 * Keeps the pads under ids that only grow, gives each pad its button mapping and lights, and runs
 * a pressed button's config text against OBS, the sound output, the shell or the keyboard. A MIDI
 * NoteOn, a ControlChange or a virtual button press goes through Press, which picks the first
 * mapped key that matches. RunButton then splits the button's config text into entries and runs
 * them on a pool thread, and RunEntry dispatches each entry on its prefix and reads its bracketed
 * values. Connect must run before any entry that calls OBS. UpdatePads binds a pad's events when
 * the pad is added to CurrentPads.
 */
using Midi;
using NAudio.Wave;
using Newtonsoft.Json;
using OBSWebsocketDotNet;
using OBSWebsocketDotNet.Types;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace LaunchPadForOBS_5
{
    //Holds the pads and the OBS connection, and runs the config text of a pressed button
    public class DataWrangler
    {
        //the folder of Pads.conf, BannedPads.conf and the <pad name>.lfo button configs
        public static string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppDomain.CurrentDomain.FriendlyName);

        /// <summary>
        /// UpdatePads reads its MidiDevices list as the MIDI half of the pads; MainWindow calls its
        /// Setup before that.
        /// </summary>
        public MidiWrapper MidiWrapper { get; set; } = new MidiWrapper();
        //every pad the program uses: the MIDI pads and the web pads
        public Dictionary<int, MidiDevice> CurrentPads { get; set; } = new Dictionary<int, MidiDevice>();
        //built-in mappings of known pads: region name -> keys [x, y]
        public Dictionary<string, Dictionary<string, PadKey[,]>> StandartMappings { get; set; } = new Dictionary<string, Dictionary<string, PadKey[,]>>()
        {
            { "Launchpad Mini", Mapping((x, y) => Note(16 * y + x), y => Note(16 * y + 8), x => Control(104 + x)) },
            { "Launchpad Mk2", Mapping((x, y) => Note(10 * (8 - y) + x + 1), y => Note(10 * (8 - y) + 9), x => Control(104 + x)) },
            { "MIDIIN2 (LPMiniMK3 MIDI)", Mapping((x, y) => Note(10 * (8 - y) + x + 1), y => Control(10 * (8 - y) + 9), x => Control(91 + x)) },
        };
        //OBS source names
        public List<string> Devices { get; set; } = new List<string>();
        //OBS scene names, in OBS's order
        public List<string> SecenesNames { get; set; } = new List<string>();
        /// <summary>
        /// Filled by Connect from OBS's transition list and empty until then.
        /// </summary>
        public List<TransitionSettings> SeceneTransitions { get; set; } = new List<TransitionSettings>();
        /// <summary>
        /// One client for every entry; RunEntry calls it from pool threads, so presses of several
        /// buttons can reach it at the same time.
        /// </summary>
        public OBSWebsocket OBS { get; set; } = new OBSWebsocket();

        /// <summary>
        /// Key of the next pad added to CurrentPads; it only grows, so a pad that leaves and comes
        /// back gets a new key.
        /// </summary>
        private int nextPadId;
        /// <summary>
        /// The one sound board player: every SoundBoard entry disposes it first, so a new sound
        /// stops the one that is playing.
        /// </summary>
        private SoundOut soundOut;

        /// <summary>
        /// Sends the key presses and releases of macro steps.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        /// <summary>
        /// Brings the window named by a macro's [Select] step to the front.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Builds the three regions of an 8x8 pad, indexed [x, y] with x across and y down: Top is
        /// 8 by 1, Center is 8 by 8 and Right is 1 by 8. Example for the Launchpad Mini:
        /// Center[2,3] gets note 16*3+2 = 50, Right[0,3] gets note 16*3+8 = 56 and Top[2,0] gets
        /// control 106.
        /// </summary>
        private static Dictionary<string, PadKey[,]> Mapping(Func<int, int, PadKey> center, Func<int, PadKey> right, Func<int, PadKey> top)
        {
            var mapping = new Dictionary<string, PadKey[,]>() { { "Top", new PadKey[8, 1] }, { "Center", new PadKey[8, 8] }, { "Right", new PadKey[1, 8] } };
            for (int i = 0; i < 8; i++)
            {
                mapping["Top"][i, 0] = top(i);
                mapping["Right"][0, i] = right(i);
                for (int y = 0; y < 8; y++)
                {
                    mapping["Center"][i, y] = center(i, y);
                }
            }
            return mapping;
        }

        /// <summary>
        /// MidiConfigString stays null here, which is how UpdateLights and the NoteOn handler tell
        /// a note key from a control key.
        /// </summary>
        private static PadKey Note(int note)
        {
            return new PadKey((Pitch)note, Channel.Channel1, null);
        }

        /// <summary>
        /// The control number goes into MidiConfigString as text, so Control(104) gives "104". The
        /// pitch is CNeg1, and the ControlChange handler does not look at it when matching.
        /// </summary>
        private static PadKey Control(int control)
        {
            return new PadKey(Pitch.CNeg1, Channel.Channel1, control.ToString());
        }

        //connects to OBS and reads its scenes, transitions and sources
        public void Connect(string url, string password)
        {
            // If this throws, the three lists below keep their old values.
            OBS.Connect(url, password);
            SecenesNames = OBS.GetSceneList().Scenes.Select(scene => scene.Name).ToList();
            SeceneTransitions = OBS.GetTransitionList();
            Devices = OBS.GetSourceNames();
        }

        //makes CurrentPads hold the MIDI pads and the given web pads; a pad that appears is bound to its presses, banned and loaded
        public void UpdatePads(IEnumerable<MidiDevice> webPads)
        {
            // MIDI pads come first and web pads after. Pads are compared by object equality
            // through Contains, so a pad object that is still listed keeps its key and its
            // bindings.
            var pads = MidiWrapper.MidiDevices.Concat(webPads).ToList();
            // ToList copies the entries to remove, because removing from CurrentPads while
            // enumerating it would throw.
            foreach (var entry in CurrentPads.Where(entry => !pads.Contains(entry.Value)).ToList())
            {
                CurrentPads.Remove(entry.Key);
            }
            // The filter runs lazily while the loop adds to CurrentPads, so a pad listed twice is
            // added only once.
            foreach (var pad in pads.Where(pad => !CurrentPads.ContainsValue(pad)))
            {
                CurrentPads.Add(nextPadId++, pad);
                // A NoteOn with velocity 0 is a release and is ignored. The match only takes note
                // keys, those with an empty MidiConfigString, of the same pitch and channel.
                pad.NoteOn += (sender, e) => { if (e.Velocity > 0) Press(pad, key => string.IsNullOrEmpty(key.MidiConfigString) && key.Pitch == e.Pitch && key.Channel == e.Channel); };
                // A control key matches on its control number as text, so the channel is not
                // checked; a value of 0 is ignored like a release.
                pad.ControlChange += (sender, e) => { if (e.Value > 0) Press(pad, key => key.MidiConfigString == e.Control.ToString()); };
                pad.VirtualButtonPress += (sender, button) => Press(pad, key => key.MidiConfigString == button);
                string bannedPads = Path.Combine(Folder, "BannedPads.conf");
                // BannedPads.conf holds pad names separated by commas, compared exactly, spaces
                // and case included. A banned pad is still listed, bound and lit, but RunButton
                // does nothing for it.
                if (File.Exists(bannedPads) && File.ReadAllText(bannedPads).Split(',').Contains(pad.Name))
                {
                    pad.Ignored = true;
                }
                // With auto-load off, a new pad gets no mapping or config until LoadPad is called
                // for it.
                if (Properties.Settings.Default.AutoLoadButtonConfig)
                {
                    LoadPad(pad);
                }
            }
        }

        //loads the pad's mapping from Pads.conf, else the built-in one, and its button config from <pad name>.lfo
        public void LoadPad(MidiDevice pad)
        {
            try
            {
                string padsConf = Path.Combine(Folder, "Pads.conf");
                // Pads.conf is read again on each call, and a pad named in it takes that mapping
                // over the built-in one.
                var saved = File.Exists(padsConf) ? JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, PadKey[,]>>>(File.ReadAllText(padsConf)) : null;
                if (saved != null && saved.ContainsKey(pad.Name))
                {
                    pad.ButtonMapping = saved[pad.Name];
                }
                else if (StandartMappings.ContainsKey(pad.Name))
                {
                    pad.ButtonMapping = StandartMappings[pad.Name];
                }
                // The .lfo file is loaded even when no mapping was found, and the lights are set
                // from it right away.
                pad.LoadFunctionConfig(Path.Combine(Folder, pad.Name + ".lfo"));
                UpdateLights(pad);
            }
            catch (Exception ex)
            {
                // Any failure, such as an unreadable Pads.conf, is reported, and whatever was
                // assigned before it stays.
                Reporting.Report(MethodBase.GetCurrentMethod().Name + ":" + ex.Message);
            }
        }

        //lights each mapped key Green when its button has config text, else Gray
        public void UpdateLights(MidiDevice pad)
        {
            try
            {
                // Only keys that are in the mapping are lit, so a pad with no mapping gets no
                // lights.
                foreach (var (button, key) in Keys(pad))
                {
                    var color = pad.ConfigManager.GetConfig(button) == "" ? Colors.Gray : Colors.Green;
                    // Note keys are addressed by channel and pitch; control keys and web keys are
                    // addressed by their string.
                    if (string.IsNullOrEmpty(key.MidiConfigString))
                    {
                        pad.SetButtonColor(key.Channel, key.Pitch, color);
                    }
                    else
                    {
                        pad.SetButtonColor(key.Channel, key.MidiConfigString, color);
                    }
                }
            }
            catch (Exception ex)
            {
                // The catch is outside the loop, so one failing key leaves the keys after it
                // unlit.
                Reporting.Report(MethodBase.GetCurrentMethod().Name + ":" + ex.Message);
            }
        }

        /// <summary>
        /// Yields each non-null key with its region name and [x, y] position, x-major within each
        /// region. ConfigManager uses this pair as the button's identity.
        /// </summary>
        private static IEnumerable<(KeyValuePair<string, Point> button, PadKey key)> Keys(MidiDevice pad)
        {
            foreach (var region in pad.ButtonMapping)
            {
                for (int x = 0; x < region.Value.GetLength(0); x++)
                {
                    for (int y = 0; y < region.Value.GetLength(1); y++)
                    {
                        if (region.Value[x, y] != null)
                        {
                            yield return (new KeyValuePair<string, Point>(region.Key, new Point(x, y)), region.Value[x, y]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Take(1) runs only the first matching key, so if two mapped keys match one message, the
        /// one Keys yields first wins.
        /// </summary>
        private void Press(MidiDevice pad, Func<PadKey, bool> match)
        {
            foreach (var (button, key) in Keys(pad).Where(k => match(k.key)).Take(1))
            {
                RunButton(pad, button);
            }
        }

        //runs the config text of a pad's button, off the UI thread
        public void RunButton(MidiDevice pad, KeyValuePair<string, Point> button)
        {
            if (pad.Ignored)
            {
                return;
            }
            // The text before the first ';' is skipped and empty entries are dropped. Example:
            // "a;Preview [Scene 2];;SRControl Start Stream" gives "Preview [Scene 2]" and
            // "SRControl Start Stream". The text is read before the task starts.
            var entries = pad.ConfigManager.GetConfig(button).Split(';').Skip(1).Where(entry => entry != "").ToList();
            // A button's entries run in order on one pool thread, so a macro pause holds back the
            // entries after it but not the UI. A second press runs on another task at the same
            // time.
            Task.Run(() =>
            {
                foreach (var entry in entries)
                {
                    RunEntry(entry);
                }
            });
        }

        //runs one entry of a button's config text; a failing entry is reported
        private void RunEntry(string entry)
        {
            try
            {
                // The values are the texts inside each [...] in order: "Transition [Scene 2]
                // [Fade] [300]" gives "Scene 2", "Fade" and "300". An entry with too few brackets
                // throws when indexed, and the throw is reported below.
                var values = Regex.Matches(entry, @"\[([^\]]*)\]").Select(match => match.Groups[1].Value).ToList();
                if (entry.StartsWith("Transition"))
                {
                    // The transition and its duration are set before the switch, so the switch
                    // uses them; an empty third value keeps the current duration.
                    OBS.SetCurrentTransition(values[1]);
                    if (values[2] != "")
                    {
                        OBS.SetTransitionDuration(Convert.ToInt32(values[2]));
                    }
                    OBS.SetCurrentScene(values[0]);
                }
                else if (entry.StartsWith("Preview"))
                {
                    OBS.SetPreviewScene(values[0]);
                }
                else if (entry.StartsWith("Audio"))
                {
                    // Three forms: [Set] [source] [percent]; [source] [Mute]; or [source] with
                    // "Raise" or any other second value, which lowers. Example: [Set] [Mic] [75]
                    // sets volume 0.75.
                    if (values[0] == "Set")
                    {
                        OBS.SetVolume(values[1], Convert.ToInt32(values[2]) / 100f);
                    }
                    else if (values[1] == "Mute")
                    {
                        OBS.ToggleMute(values[0]);
                    }
                    else
                    {
                        // Steps by 0.1 and clamps to 0..1, so raising from 0.95 gives 1.
                        OBS.SetVolume(values[0], Math.Clamp(OBS.GetVolume(values[0]) + (values[1] == "Raise" ? 0.1f : -0.1f), 0f, 1f));
                    }
                }
                else if (entry.StartsWith("SRControl"))
                {
                    // The text after "SRControl " must equal one of these six commands exactly;
                    // any other text does nothing.
                    switch (entry.Substring("SRControl ".Length))
                    {
                        case "Start Stream": OBS.StartStreaming(); break;
                        case "Stop Stream": OBS.StopStreaming(); break;
                        case "Toggle Stream": OBS.StartStopStreaming(); break;
                        case "Start Recording": OBS.StartRecording(); break;
                        case "Stop Recording": OBS.StopRecording(); break;
                        case "Toggle Recording": OBS.StartStopRecording(); break;
                    }
                }
                else if (entry.StartsWith("Items"))
                {
                    // The values are scene, item, visibility ("Toggle", "True", or anything else
                    // for hidden) and position ("unchanged" or "x,y"). Toggle first asks OBS for
                    // the item's current state.
                    bool visible = values[2] == "Toggle" ? !OBS.GetSceneItemVisible(values[0], values[1]) : values[2] == "True";
                    if (values[3] == "unchanged")
                    {
                        OBS.SetSceneItemProperties(values[0], values[1], visible, null, null);
                    }
                    else
                    {
                        var position = values[3].Split(',');
                        OBS.SetSceneItemProperties(values[0], values[1], visible, Convert.ToDouble(position[0]), Convert.ToDouble(position[1]));
                    }
                }
                else if (entry.StartsWith("SoundBoard"))
                {
                    // Any SoundBoard entry stops and frees the sound that is playing; an entry
                    // that is not Play only stops it.
                    soundOut?.Dispose();
                    soundOut = null;
                    if (entry.StartsWith("SoundBoard Play "))
                    {
                        // Splits at the first space into a volume percent and a file path, which
                        // may itself contain spaces: "SoundBoard Play 50 sounds/a b.mp3" plays
                        // "sounds/a b.mp3" at volume 0.5.
                        var volumeAndPath = entry.Substring("SoundBoard Play ".Length).Split(' ', 2);
                        soundOut = new SoundOut();
                        soundOut.Init(new AudioFileReader(volumeAndPath[1]) { Volume = Convert.ToInt32(volumeAndPath[0]) / 100f });
                        soundOut.Play();
                    }
                }
                else if (entry.StartsWith("Action [CMD] "))
                {
                    // The rest of the entry goes to cmd.exe /c as it is, and Process.Start does
                    // not wait for the command to finish.
                    Process.Start("cmd.exe", "/c " + entry.Substring("Action [CMD] ".Length));
                }
                else if (entry.StartsWith("Action [URL] "))
                {
                    // UseShellExecute has the shell open the text with its default handler.
                    Process.Start(new ProcessStartInfo(entry.Substring("Action [URL] ".Length)) { UseShellExecute = true });
                }
                else if (entry.StartsWith("Macro"))
                {
                    // Steps are the texts between "~[" and "]~", with empty pieces dropped: "Macro
                    // ~[[Press] A]~~[[Release] A]~" gives "[Press] A" and "[Release] A". A failing
                    // step ends the whole macro, because the catch surrounds the entry.
                    foreach (var step in entry.Substring("Macro ".Length).Split(new[] { "~[", "]~" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        RunMacroStep(step);
                    }
                }
            }
            catch (Exception ex)
            {
                Reporting.Report(MethodBase.GetCurrentMethod().Name + ":" + ex.Message);
            }
        }

        //a step is "[Press] <Key>", "[Release] <Key>", "[Pause] <ms>" or "[Select] <window title>"
        private static void RunMacroStep(string step)
        {
            // Skips the first ']' and the one space after it, so "[Pause] 250" gives "250".
            var value = step.Substring(step.IndexOf(']') + 2);
            if (step.StartsWith("[Press]") || step.StartsWith("[Release]"))
            {
                // The value must be a WPF Key name such as "LeftCtrl"; Enum.Parse is
                // case-sensitive and throws on any other name.
                var virtualKey = (byte)KeyInterop.VirtualKeyFromKey((Key)Enum.Parse(typeof(Key), value));
                // 2 is KEYEVENTF_KEYUP
                keybd_event(virtualKey, 0, step.StartsWith("[Press]") ? 0u : 2u, UIntPtr.Zero);
            }
            else if (step.StartsWith("[Pause]"))
            {
                // Blocks the pool thread that runs this button's entries.
                Thread.Sleep(Convert.ToInt32(value));
            }
            else if (step.StartsWith("[Select]"))
            {
                // The title must match exactly; First throws when no process has it, which ends
                // the macro.
                SetForegroundWindow(Process.GetProcesses().First(process => process.MainWindowTitle == value).MainWindowHandle);
            }
        }
    }
}
