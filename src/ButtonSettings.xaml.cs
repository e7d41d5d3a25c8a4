/*
 * Edits the configuration string of one pad button in a WPF dialog. The four-argument constructor
 * keeps the pad, button, OBS socket and data source, and reads the button's stored string.
 * Window_Loaded then runs SetConfig, which splits that string on ';' and applies each segment to
 * the matching group of check boxes, radio buttons, lists and text boxes. It uses the DataWrangler
 * lists and, for scene items, the live OBS scene list. The macro handlers edit the step list, and
 * On_OK rebuilds the string from the controls in the same format and saves it through the pad's
 * config manager.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OBSWebsocketDotNet;
using OBSWebsocketDotNet.Types;

namespace LaunchPadForOBS_5
{
    /// <summary>
    /// Interaction logic for ButtonSettings.xaml
    /// </summary>
    public partial class ButtonSettings : System.Windows.Window
    {
        /// <summary>
        /// Replaced by the socket passed to the four-argument constructor, so the dialog shares
        /// that connection.
        /// </summary>
        OBSWebsocket OBS = new OBSWebsocket();
        private XButton Button;
        private MidiDevice Pad;
        /// <summary>
        /// Whole stored string for the button. The first segment is the button's label, or "UIS "
        /// for the default label; each later segment starts with an action keyword such as "Audio",
        /// "Transition" or "Macro".
        /// </summary>
        private string ConfigStrings;
        private DataWrangler dataWrangler;
        
        /// <summary>
        /// Sets only the data context. Button, Pad and ConfigStrings stay unset, and SetConfig and
        /// On_OK read those fields.
        /// </summary>
        public ButtonSettings(DataWrangler dataWrangler)
        {
            InitializeComponent();
            this.DataContext = dataWrangler;
        }


        public ButtonSettings(MidiDevice Pad, XButton Button, DataWrangler dataWrangler, OBSWebsocket OBSSocket)
        {  
            InitializeComponent();
            this.UpdateLayout();
            this.dataWrangler = dataWrangler;
            this.Button = Button;
            this.DataContext = this.dataWrangler;
            this.OBS = OBSSocket;
            this.Pad = Pad;
            // The stored string is looked up by the button's description, the same key On_OK later
            // passes to Apply.
            this.ConfigStrings = Pad.ConfigManager.GetConfig(Button.Description);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs after the named controls and their items exist, because SetConfig checks boxes
            // and selects list rows by value.
            SetConfig(dataWrangler);
        }

        private void SetConfig(DataWrangler dataWrangler)
        {
            // Without an OBS connection, the groups that need OBS data are disabled before any
            // stored values are shown.
            if (!OBS.IsConnected)
            {
                GB_Audio.IsEnabled = false;
                GB_SceneItems.IsEnabled = false;
                GB_Stream.IsEnabled = false;
                GB_Trans.IsEnabled = false;
                GB_Preview.IsEnabled = false;

            }

            string Description;
            // An empty string, or one with no text before its first ';', means the default label.
            // Otherwise the label is the text before the first ';'. For example, "Intro;Preview
            // [Scene 1]" gives "Intro".
            if (ConfigStrings.StartsWith(';') || ConfigStrings == "")
            {
                Description = "UIS ";
            }
            else
            {
                Description = ConfigStrings.Substring(0, ConfigStrings.IndexOf(';'));
            }

            if (Description == "UIS ")
            {
                RBUIS.IsChecked = true;
            }
            else
            {
                RBUICT.IsChecked = true;
                TBUIDes.Text = Description;
            }

            // Empty pieces are dropped, so ";;Preview [A]" yields a single segment. The label
            // segment is also visited, and "UIS " is skipped by name.
            var ButtonConfigs = ConfigStrings.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var ConfigString in ButtonConfigs)
            {
                if (ConfigString == "UIS ") continue;
                // Each segment is parsed inside its own try. A segment whose device, scene or
                // control cannot be found is reported, and the remaining segments still load.
                try
                {
                    if (ConfigString.StartsWith("Audio"))
                    {
                        CB_Audio.IsChecked = true;

                        // Picks the first device whose name appears in brackets, e.g. "[Mic]".
                        // First throws if none does, and the catch below reports it.
                        LB_Audio_Devices.SelectedItem = dataWrangler.Devices.First(sn => ConfigString.Contains("[" + sn + "]"));

                        // The audio radio buttons are the children of exact type RadioButton
                        // inside the first StackPanel of CB_Audio's content. On_OK walks the same
                        // path.
                        var AudioFunctions = ((StackPanel)CB_Audio.Content).Children.OfType<StackPanel>().ToList()[0].Children.OfType<FrameworkElement>().Where(c => c.GetType() == typeof(RadioButton)).ToList();
                        // Mute, Raise and Lower are matched twice: by a case-sensitive bracket tag
                        // in the string, and by the lowercased radio label containing the word.
                        if (ConfigString.Contains("[Mute]"))
                        {
                            ((RadioButton)AudioFunctions.First(rb => ((RadioButton)rb).Content.ToString().ToLower().Contains("mute"))).IsChecked = true;
                        }
                        else if (ConfigString.Contains("[Raise]"))
                        {
                            ((RadioButton)AudioFunctions.First(rb => ((RadioButton)rb).Content.ToString().ToLower().Contains("raise"))).IsChecked = true;
                        }
                        else if (ConfigString.Contains("[Lower]"))
                        {
                            ((RadioButton)AudioFunctions.First(rb => ((RadioButton)rb).Content.ToString().ToLower().Contains("lower"))).IsChecked = true;
                        }
                        else if (ConfigString.Contains("[Set]"))
                        {
                            // The "Set volume" radio has a StackPanel as content. Its first child
                            // is a TextBlock holding the label, and its second is the TextBox
                            // holding the volume value.
                            var SetVolumeRB = AudioFunctions.Where(rb => ((RadioButton)rb).Content.GetType() == typeof(StackPanel));
                            ((RadioButton)SetVolumeRB.First(rb => ((TextBlock)((StackPanel)((RadioButton)rb).Content).Children[0]).Text.Contains("Set volume"))).IsChecked = true;

                            var SetVolumeSettings = (StackPanel)((RadioButton)SetVolumeRB.First(rb => ((TextBlock)((StackPanel)((RadioButton)rb).Content).Children[0]).Text.Contains("Set volume"))).Content;

                            // Collects each bracketed group. For "Audio [Set] [Mic] [50]" the
                            // groups are [Set], [Mic] and [50], so index 2 gives the value "50".
                            var brackets = Regex.Matches(ConfigString, @"\[[^\[^]*\]");
                            ((TextBox)SetVolumeSettings.Children[1]).Text = brackets[2].Value.Trim(new[] { '[', ']' }).Trim(' ');
                        }
                    }

                    else if (ConfigString.StartsWith("SRControl"))
                    {
                        CB_Stream.IsChecked = true;
                        var StreamContainer = (StackPanel)CB_Stream.Content;
                        // The rest of the segment after "SRControl " is matched case-insensitively
                        // against the stream radio labels, which is the label text On_OK wrote.
                        var func = ConfigString.Substring("SRControl ".Length);
                        ((RadioButton)StreamContainer.Children.OfType<FrameworkElement>().Where(c => c.GetType() == typeof(RadioButton)).ToList().First(rb => ((RadioButton)rb).Content.ToString().ToLower().Contains(func.ToLower()))).IsChecked = true;
                    }

                    else if (ConfigString.StartsWith("Transition"))
                    {
                        CB_Transition.IsChecked = true;
                        // Scene and transition are found by their bracketed names. A name missing
                        // from the current lists throws and is reported.
                        LB_TransScene.SelectedItem = dataWrangler.SecenesNames.First(sn => ConfigString.Contains("[" + sn + "]"));
                        LB_TransitionTransitions.SelectedItem = dataWrangler.SeceneTransitions.First(sn => ConfigString.Contains("[" + sn.Name + "]"));
                        // "Transition [Scene] [Fade] [300]" splits on '[' into "Transition ",
                        // "Scene] ", "Fade] " and "300]", so index 3 trimmed of ']' gives "300".
                        var TD = ConfigString.Split('[')[3].Trim(']');
                        TransDuration.Text = TD;
                    }

                    else if (ConfigString.StartsWith("Preview"))
                    {
                        CB_Preview.IsChecked = true;
                        LB_PrevScene.SelectedItem = dataWrangler.SecenesNames.First(sn => ConfigString.Contains("[" + sn + "]"));
                    }

                    else if (ConfigString.StartsWith("Items")) { Dispatcher.Invoke(() =>
                        {
                            CB_SceneItems.IsChecked = true;
                            // Matches against the live OBS scene list, not the DataWrangler names,
                            // because only the live list carries the scene items.
                            var scene = OBS.GetSceneList().Scenes.First(sn => ConfigString.Contains("[" + sn.Name + "]"));
                            // Setting this index raises LB_SceneList_SelectionChanged, which
                            // refills LB_SceneItemList from OBS. This step must come before the
                            // item is selected. It also relies on SecenesNames having the same
                            // order as the OBS scene list.
                            LB_SceneList.SelectedIndex = dataWrangler.SecenesNames.IndexOf(scene.Name);
                            SceneItem item;
                            // If no item of that scene is named in the string, the first listed
                            // item is selected, or none when the list is empty.
                            if (scene.Items.Any(scin => ConfigString.Contains("[" + scin.SourceName + "]")))
                            {
                                item = scene.Items.First(scin => ConfigString.Contains("[" + scin.SourceName + "]"));
                                LB_SceneItemList.SelectedIndex = scene.Items.IndexOf(item);
                            }
                            else if(LB_SceneItemList.Items.Count > 0)
                            {
                                LB_SceneItemList.SelectedIndex = 0;
                            }
                            else{
                                LB_SceneItemList.SelectedIndex = -1;
                            }
                            // Each visibility radio is set from its own tag, so a string holding
                            // exactly one of "[True]", "[False]" or "[Toggle]" checks exactly one
                            // radio.
                            RB_SCIVisible.IsChecked = ConfigString.Contains("[True]");
                            RB_SCIHidden.IsChecked = ConfigString.Contains("[False]");
                            RB_SCIToggle.IsChecked = ConfigString.Contains("[Toggle]");
                            CB_SCIApplyPosition.IsChecked = !ConfigString.Contains("unchanged");
                            var position = "";
                            // "[unchanged]" shows the "x,y" hint. Otherwise the first
                            // "[digits,digits]" group is used, so "[120,40]" gives "120,40". If
                            // there is no such group, indexing throws and the segment is reported.
                            if (ConfigString.EndsWith("[unchanged]"))
                            {
                                position = "x,y";
                            }
                            else
                            {
                                position = Regex.Matches(ConfigString, @"\[\d+\,\d+\]")[0].Value.Trim(new[] {'[', ']'});
                            }
                            TB_SCIPosition.Text = position;
                        });
                    }
                    else if (ConfigString.StartsWith("SoundBoard"))
                    {
                        CB_SoundBoard.IsChecked = true;
                        var soundboardSettings = ((StackPanel)CB_SoundBoard.Content).Children;
                        var soundboardFunctions = soundboardSettings.OfType<FrameworkElement>().Where(c => c.GetType() == typeof(RadioButton)).ToList();
                        // Any segment containing "play" in any case selects Play. Every other
                        // SoundBoard segment selects the stop radio.
                        if (ConfigString.ToLower().Contains("play"))
                        {
                            ((RadioButton)soundboardFunctions.First(rb => ((RadioButton)rb).Content.ToString().ToLower().Contains("play"))).IsChecked = true;
                            // For "SoundBoard Play 80 my clip.wav", the text after the
                            // 16-character prefix is "80 my clip.wav". The first space is at 2, so
                            // the path is "my clip.wav" with its spaces kept, and the volume is
                            // 80.
                            var pos = ConfigString.Substring("Soundboard Play ".Length).IndexOf(' ');
                            var path = ConfigString.Substring("Soundboard Play ".Length).Substring(pos + 1);
                            var volume = Convert.ToInt32(ConfigString.Substring("Soundboard Play ".Length).Split(' ')[0]);
                            TB_MediaPath.Text = path;
                            SL_PlayerVolume.Value = volume;
                        }
                        else
                        {
                            ((RadioButton)soundboardFunctions.First(rb => ((RadioButton)rb).Content.ToString().ToLower().Contains("stop"))).IsChecked = true;
                        }
                    }

                    else if (ConfigString.StartsWith("Action"))
                    {
                        CB_Actions.IsChecked = true;
                        // Both prefixes, "Action [CMD] " and "Action [URL] ", are 13 characters
                        // long. The text after either one is the command or URL exactly as On_OK
                        // wrote it.
                        if (ConfigString.Contains("[CMD]"))
                        {
                            this.RBCMD.IsChecked = true;
                            this.TBCMD.Text = ConfigString.Substring("Action [CMD] ".Length);
                        }
                        else
                        {
                            this.RBURL.IsChecked = true;
                            this.TBURL.Text = ConfigString.Substring("Action [URL] ".Length);
                        }
                    }

                    else if (ConfigString.StartsWith("Macro"))
                    {
                        CBMacro.IsChecked = true;
                        // "Macro ~[[Press] A]~~[[Pause] 200]~" splits on "~[" and "]~". Once empty
                        // pieces are removed, this leaves the steps "[Press] A" and "[Pause] 200"
                        // in their saved order.
                        var steps = ConfigString.Substring("Macro ".Length).Split(new[] { "~[", "]~" }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var step in steps)
                        {
                            LBMacro.Items.Add(step);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The report carries the method name and the exception message, and then the
                    // loop continues with the next segment.
                    Reporting.Report(System.Reflection.MethodBase.GetCurrentMethod().Name + ":" + ex.Message);
                }
            }
            
            // The four OBS-dependent groups are disabled again after all segments have been
            // applied.
            if (!OBS.IsConnected)
            {
                GB_Audio.IsEnabled = false;
                GB_SceneItems.IsEnabled = false;
                GB_Stream.IsEnabled = false;
                GB_Trans.IsEnabled = false;
            }

            // Fills the window list used by the macro "Select" step.
            GetProcesses();
        }

        /// <summary>
        /// Fills the process list for the Add select step. Every process with a main window title is
        /// listed; a process with no main window has an empty title, so it never appears.
        /// </summary>
        private void GetProcesses()
        {
            foreach(var process in System.Diagnostics.Process.GetProcesses())
            {
                if (!string.IsNullOrEmpty(process.MainWindowTitle)) {
                    CBProcess.Items.Add(process.MainWindowTitle);
                }
            }
        }

        /// <summary>
        /// Rebuilds the string in the format SetConfig reads: the label first, then one
        /// ';'-prefixed segment per checked group, in a fixed order. Explicit throws for missing
        /// selections, and any other exception, show one generic message. Validation failures
        /// return early with their own message. In both cases nothing is saved and the window stays
        /// open.
        /// </summary>
        private void On_OK(object sender, RoutedEventArgs e)
        {
            try
            {
                var Description = "";
            if ((bool)RBUIS.IsChecked)
            {
                Description += "UIS ";
            }
            else
            {
                Description += TBUIDes.Text;
            }
            
            if ((bool)CB_Transition.IsChecked)
            {
                Description += ";Transition ";
                if (LB_TransScene.SelectedItem == null || LB_TransitionTransitions.SelectedItem == null) 
                    throw new Exception();
                // Produces "Transition [Scene] [Fade] [300]", which is the three-bracket layout
                // that SetConfig splits on '['.
                Description += "[" + LB_TransScene.SelectedItem?.ToString() + "] [" + ((TransitionSettings) LB_TransitionTransitions.SelectedItem).Name + "] [" + TransDuration.Text + "]";
            }

            if ((bool)CB_Audio.IsChecked)
            {
                Description += ";Audio ";
                var audioRbList = ((StackPanel)CB_Audio.Content).Children.OfType<StackPanel>().ToList()[0].Children.OfType<FrameworkElement>().Where(c => c.GetType() == typeof(RadioButton)).ToList();
                // A device and one checked function are both required. Otherwise the throw leads
                // to the generic message.
                if (LB_Audio_Devices.SelectedItem == null || audioRbList.Any(rb => ((RadioButton) rb).IsChecked.Value) == false) throw new Exception();
                // Plain radios write their label as the tag, e.g. "Audio [Mic] [Mute]". Only a
                // radio whose content is a StackPanel is the Set volume option, which writes
                // "Audio [Set] [Mic] [50]".
                if(((RadioButton)audioRbList.First(rb => ((RadioButton) rb).IsChecked.Value)).Content.GetType() != typeof(StackPanel))
                    Description += "[" + LB_Audio_Devices.SelectedItem + "] [" + ((RadioButton)audioRbList.First(rb => ((RadioButton) rb).IsChecked.Value)).Content + "]";
                else
                    Description += "[Set] [" + LB_Audio_Devices.SelectedItem + "] [" + ((TextBox)((StackPanel)((RadioButton)audioRbList.First(rb => ((RadioButton) rb).IsChecked.Value)).Content).Children[1]).Text  + "]";
            }

            if ((bool)CB_Stream.IsChecked)
            {
                Description += ";SRControl ";
                var StreamRbList = ((StackPanel)CB_Stream.Content).Children.OfType<FrameworkElement>().Where(c => c.GetType() == typeof(RadioButton)).ToList();
                // First throws when no stream radio is checked, which ends in the generic error
                // message.
                Description += ((RadioButton)StreamRbList.First(rb => ((RadioButton) rb).IsChecked.Value)).Content;
            }

            if ((bool)CB_Preview.IsChecked)
            {
                Description += ";Preview ";
                if (LB_PrevScene.SelectedItem == null) throw new Exception();
                Description += "[" + LB_PrevScene.SelectedItem?.ToString() + "]";
            }

            if ((bool)CB_SceneItems.IsChecked)
            {
                Description += ";Items ";

                // The x,y format is enforced only when the position is to be applied. Otherwise
                // "unchanged" is written whatever the box holds. "120,40" passes, while "120, 40"
                // and "-5,3" fail.
                if (!Regex.IsMatch(TB_SCIPosition.Text, @"^\d+\,\d+$" ))
                {
                    if (CB_SCIApplyPosition.IsChecked == true)
                    {
                        MessageBox.Show("Item position is not in the correct format (x,y)." + Environment.NewLine + "Only whole numbers are allowed.", "Check your input", MessageBoxButton.OK,MessageBoxImage.Information);
                        return;
                    }
                }

                if (LB_SceneItemList.SelectedItem == null || LB_SceneList.SelectedItem == null) throw new Exception();
                // Defaults to "False" when neither Visible nor Toggle is checked, which matches
                // the Hidden radio.
                var visibility = "False";
                if (RB_SCIVisible.IsChecked == true) visibility = "True";
                else if (RB_SCIToggle.IsChecked == true) visibility = "Toggle";
                Description += "[" + LB_SceneList.SelectedItem + "] [" + LB_SceneItemList.SelectedItem + "] [" + visibility + "] [" + (CB_SCIApplyPosition.IsChecked == true ? TB_SCIPosition.Text : "unchanged") + "]";
            }

            if ((bool)CB_SoundBoard.IsChecked)
            {
                // Play needs a file. Stop needs nothing beyond the checked radio.
                if (RB_PlaySound.IsChecked == true && string.IsNullOrEmpty(TB_MediaPath.Text))
                {
                    MessageBox.Show("Soundboard file is not set. Please check your settings.", "Check your settings");
                    return;
                }
                
                Description += ";SoundBoard ";
                var listOfSoundboardFunctions = ((StackPanel)CB_SoundBoard.Content).Children.OfType<FrameworkElement>().Where(c => c.GetType() == typeof(RadioButton)).ToList();
                if ((bool)RB_PlaySound.IsChecked)
                {
                    // Writes "Play <volume> <path>". SetConfig takes the first token as the volume
                    // and everything after the first space as the path.
                    Description += "Play " + SL_PlayerVolume.Value.ToString() + " " + TB_MediaPath.Text;
                }
                else
                {
                    Description += ((RadioButton)listOfSoundboardFunctions.First(rb => ((RadioButton) rb).IsChecked.Value)).Content;
                }
            }

            if ((bool)CB_Actions.IsChecked)
            {
                Description += ";Action ";
                if (this.RBCMD.IsChecked == true)
                {
                    Description += "[CMD] " + this.TBCMD.Text;
                }
                else if (this.RBURL.IsChecked == true)
                {
                    if (!this.TBURL.Text.StartsWith("http") && !this.TBURL.Text.Contains("://"))
                    {
                        this.TBURL.Text = "http://" + this.TBURL.Text;
                    }

                    if (!IsValidURL(this.TBURL.Text))
                    {
                        MessageBox.Show("Url in 'actions' is not a valid URL", "Invalid URL", MessageBoxButton.OK,MessageBoxImage.Warning);
                        return;
                    }
                    
                    Description += "[URL] " + this.TBURL.Text;
                }
            }

            if ((bool)CBMacro.IsChecked)
            {
                Description += ";Macro ";
                foreach (var item in LBMacro.Items)
                {
                    // Each step is wrapped as "~[step]~", the delimiters SetConfig splits on.
                    Description += ("~[" + item + "]~");
                }
            }
            
            // If no actions defined then remove the setting
            if (!(bool)CB_Audio.IsChecked && !(bool)CB_SoundBoard.IsChecked && !(bool)CB_Stream.IsChecked &&
                !(bool)CB_Transition.IsChecked && !(bool)CB_Preview.IsChecked && !(bool)CB_SceneItems.IsChecked &&
                !(bool)CBMacro.IsChecked && !(bool)CB_Actions.IsChecked)
            {
                // With no group checked, an empty string is saved, and the custom label is dropped
                // too. SetConfig reads an empty string as the default label with nothing selected.
                Description = "";
            }
            
            // Saved under the same button description that the constructor used to read the
            // config.
            Pad.ConfigManager.Apply(Button.Description, Description);

            Close();
        }
        catch (Exception)
        {
            MessageBox.Show("Something is wrong. Check your selctions");
        }    
    }

        private bool IsValidURL(string URL)
        {
           // Accepts an optional http or https scheme, then a host that contains at least one dot,
           // then at least one more URL character.
           var Rgx = new Regex(@"^(?:http(s)?:\/\/)?[\w.-]+(?:\.[\w\.-]+)+[\w\-\._~:/?#[\]@!\$&'\(\)\*\+,;=.]+$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            return Rgx.IsMatch(URL); 
        }

        private void On_ChooseSoundClip(object sender, RoutedEventArgs e)
        {
            // The chosen file's full path goes into TB_MediaPath, which is what On_OK writes after
            // "Play <volume>".
            var openFileDialog = new Microsoft.Win32.OpenFileDialog {Filter = "wav files|*.wav|mp3 files|*.mp3|All Files|*.*"};
            if (openFileDialog.ShowDialog() == true)
            {
                TB_MediaPath.Text = openFileDialog.FileName;
            }
        }

        private void LB_TransitionTransitions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The transition in the first row gets no duration input. Every other row enables it.
            if (LB_TransitionTransitions.SelectedIndex == 0)
            {
                TransDuration.IsEnabled = false;
                return;
            }

            TransDuration.IsEnabled = true;
        }

        private void TransDuration_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each typed chunk containing any non-digit is rejected whole.
            var NonNumber = new Regex(@"[^0-9]+");
            e.Handled = NonNumber.IsMatch(e.Text); 
        }

        private void LB_SceneList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LB_SceneItemList.Items.Clear();
            // Refills the item list from the OBS scene at the same index as the selected row, so
            // the list order must match OBS's scene order. SetConfig also triggers this handler
            // when it selects a scene.
            foreach (var item in OBS.GetSceneList().Scenes[LB_SceneList.SelectedIndex].Items)
            { 
                LB_SceneItemList.Items.Add(item.SourceName);
            }
        }
        
        /// <summary>
        /// Moves the selected step up one place by inserting it above and removing the entry at
        /// SelectedIndex, then selecting the new position. For steps A, B, C with C selected, the
        /// result is A, C, B with C selected.
        /// </summary>
        private void OnListUp(object sender, RoutedEventArgs e)
        {
            if (LBMacro.SelectedIndex == 0 || LBMacro.SelectedIndex == -1)
                return;
            var originalIndex = LBMacro.SelectedIndex - 1;
            LBMacro.Items.Insert(LBMacro.SelectedIndex - 1, LBMacro.SelectedItem);
            LBMacro.Items.RemoveAt(LBMacro.SelectedIndex);
            LBMacro.SelectedIndex = originalIndex;
        }
        
        private void OnListDown(object sender, RoutedEventArgs e)
        {
            // The last entry, or no selection, cannot move down.
            if (LBMacro.SelectedIndex == LBMacro.Items.Count - 1 || LBMacro.SelectedIndex == -1)
                return;
            var originalIndex = LBMacro.SelectedIndex + 1;
            // Inserting two places on puts the copy after the next step, and the original keeps
            // its index, so RemoveAt deletes it. For A, B, C with A selected, the result is B, A,
            // C with A at index 1.
            LBMacro.Items.Insert(LBMacro.SelectedIndex + 2, LBMacro.SelectedItem);
            LBMacro.Items.RemoveAt(LBMacro.SelectedIndex);
            LBMacro.SelectedIndex = originalIndex;
        }
        
        private void OnListDelete(object sender, RoutedEventArgs e)
        {
            if (LBMacro.SelectedIndex == -1)
                return;
            // Keeps the same index so that the following step becomes selected after the delete.
            var originalIndex = LBMacro.SelectedIndex;
            LBMacro.Items.RemoveAt(LBMacro.SelectedIndex);
            LBMacro.SelectedIndex = originalIndex;
        }

        private void OnAddBreak(object sender, RoutedEventArgs e)
        {
            // Ignores both an empty box and the placeholder text. The box is then cleared for the
            // next entry.
            if (TBPause.Text != "" && TBPause.Text != "Time in milliseconds")
            {
                LBMacro.Items.Add("[Pause] " + TBPause.Text);
                TBPause.Text = "";
            }
        }

        private void OnListAddPress(object sender, RoutedEventArgs e)
        {
            if (TBMacro.Text != "")
            {
                // Adds a press step using the key name captured by TBMacro_KeyDown, then clears
                // the box.
                LBMacro.Items.Add("[Press] " + TBMacro.Text);
                TBMacro.Text = "";
            }
        }

        private void OnListAddRelease(object sender, RoutedEventArgs e)
        {
            if (TBMacro.Text != "")
            {
                LBMacro.Items.Add("[Release] " + TBMacro.Text);
                TBMacro.Text = "";
            }
        }
        
        private void TBMacro_KeyDown(object sender, KeyEventArgs e)
        {
            // The box holds the key's enum name rather than the typed character; pressing A gives
            // "A". Handled stops the character from also being inserted.
            TBMacro.Text = e.Key.ToString();
            e.Handled = true;
        }

        private void TBPause_GotFocus(object sender, RoutedEventArgs e)
        {
            // Removes the placeholder on focus so that digits can be typed.
            if (TBPause.Text == "Time in milliseconds")
            {
                TBPause.Text = "";
            }
        }
        
        private void TBPause_LostFocus(object sender, RoutedEventArgs e)
        {
            if (TBPause.Text == "")
            {
                // Restores the placeholder when the box is left empty, and OnAddBreak ignores it.
                TBPause.Text = "Time in milliseconds";
            }
        }
        
        private void TBPause_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var NonNumber = new Regex(@"[^0-9]+");
            e.Handled = NonNumber.IsMatch(e.Text); 
        }

        private void OnProcessSelectAdd(object sender, RoutedEventArgs e)
        {
            LBMacro.Items.Add("[Select] " + CBProcess.Text);
        }

        private void TBVolumeTextChanged(object sender, TextCompositionEventArgs e)
        {
            // Checks the text as it would look after this input, which replaces the selection at
            // the caret. For example, "10" followed by "5" gives "105", which is above 100 and is
            // rejected.
            var box = (TextBox)sender;
            e.Handled = (IsValidText(box.Text.Remove(box.SelectionStart, box.SelectionLength).Insert(box.SelectionStart, e.Text)) == false);
        }
        
        /// <summary>
        /// Accepts only whole numbers from 0 to 100 inclusive. "100" passes, while "101", "" and
        /// "-1" fail.
        /// </summary>
        public bool IsValidText(string str)
        {
            int v;
            return int.TryParse(str, out v) && (v >= 0 && v <= 100);
        }
    }
}
