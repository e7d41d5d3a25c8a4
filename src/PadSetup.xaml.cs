/*
 * Edits the MIDI button mapping of one pad in a window. On opening it reads every pad's mapping
 * from Pads.conf under the local application data folder, fills gaps from
 * DataWrangler.StandartMappings, and shows this pad's regions as grids of buttons sized by the
 * region check boxes and X/Y text boxes. Clicking a grid button selects it, and the next note or
 * control message from any MIDI device is stored in CurrentConfig at that button's region and
 * cell. Saving writes all pads back to Pads.conf, hands the new mapping to the live pad and closes
 * the window, and one pad's mapping can also be exported to or imported from an .hpc file.
 */
using Microsoft.Win32;
using Midi;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LaunchPadForOBS_5
{
    /// <summary>
    /// Interaction logic for PadSetup.xaml
    /// </summary>
    public partial class PadSetup : Window, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Name of the pad being edited; it is this pad's key in CurrentConfigs and the value
        /// matched against Name in DataWrangler.CurrentPads.
        /// </summary>
        private string PadName;
        /// <summary>
        /// Grid button picked by the last click. MIDI messages are ignored while it is null, and it
        /// stays set after a message is stored, so a further press remaps the same button.
        /// </summary>
        private Button LastClicked;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the bindings that use this window as DataContext;
        /// CallerMemberName fills in the calling member's name when none is passed.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Mappings of all pads: pad name, then region name (Top, Bottom, Center, Left, Right),
        /// then an [x, y] grid in which a null cell is an unmapped button.
        /// </summary>
        private Dictionary<string, Dictionary<string, PadKey[,]>> currentConfigs;
        public Dictionary<string, Dictionary<string, PadKey[,]>> CurrentConfigs
        {
            get { return currentConfigs; }
            set
            {
                currentConfigs = value;
                NotifyPropertyChanged("CurrentConfigs");
            }
        }

        /// <summary>
        /// Region grids of the pad being edited. The buttons, the MIDI handlers and SaveConfig all
        /// read and write this dictionary, and LoadConfig points it at this pad's entry in
        /// CurrentConfigs when one exists.
        /// </summary>
        public Dictionary<string, PadKey[,]> CurrentConfig = new Dictionary<string, PadKey[,]>();


        /// <summary>
        /// Names of the region panels looked up by FindName. A region's position in this list is
        /// the region number written into the cells of a virtual pad, so Center is 2.
        /// </summary>
        private List<string> Regions = new List<string>() { "Top", "Bottom", "Center", "Left", "Right" };

        private DataWrangler DataWrangler;
        public PadSetup(string padname, DataWrangler dataWrangler)
        {
            // Set before InitializeComponent so the XAML bindings resolve against this window.
            DataContext = this;
            InitializeComponent();
            DataWrangler = dataWrangler;
            PadName = padname;
            LoadConfig();
            // Every known MIDI device feeds this window while it is open, so a press on any
            // connected pad is taken as the mapping for the selected button. They are hooked once
            // here, as LoadConfig runs again after Load config from file has closed the window.
            foreach (var mdIn in DataWrangler.MidiWrapper.MidiDevices)
            {
                mdIn.NoteOn += Md_NoteOn;
                mdIn.ControlChange += Md_ControlChange;
            }
        }

        // Save, Cancel, Load config from file and the title bar all close the window, and then
        // the devices are unhooked, so no press remaps a button of a closed window.
        protected override void OnClosed(EventArgs e)
        {
            foreach (var mdIn in DataWrangler.MidiWrapper.MidiDevices)
            {
                mdIn.NoteOn -= Md_NoteOn;
                mdIn.ControlChange -= Md_ControlChange;
            }
            base.OnClosed(e);
        }

        /// <summary>
        /// Fills the layout controls and the button grid for PadName. A saved or built-in mapping
        /// sets each region's check box and sizes from its array, so a Top grid of new PadKey[8, 2]
        /// gives TX 8 and TY 2. Regions absent from it are unchecked and their size boxes keep
        /// their prior text. Without a mapping, empty grids are built from whatever the controls
        /// currently hold.
        /// </summary>
        private void LoadConfig()
        {
            LoadConfigFile();
            // First requires a pad named PadName in CurrentPads. A web pad gets only the Center
            // region: the other check boxes are cleared and disabled and their sizes set to 0,
            // though a saved mapping below can still check them again.
            if (DataWrangler.CurrentPads.First(p => p.Value.Name == PadName).Value.IsWeb)
            {
                CBTop.IsChecked = CBBottom.IsChecked = CBLeft.IsChecked = CBRight.IsChecked = false;
                CBCenter.IsChecked = true;
                CBLeft.IsEnabled = CBRight.IsEnabled = CBTop.IsEnabled = CBBottom.IsEnabled = false;
                TX.Text = TY.Text = BX.Text = BY.Text = LX.Text = LY.Text = RX.Text = RY.Text = "0";
            }

            if (CurrentConfigs.ContainsKey(PadName))
            {
                if (CurrentConfigs[PadName].ContainsKey("Top"))
                {
                    CBTop.IsChecked = true;
                    TX.Text = CurrentConfigs[PadName]["Top"].GetLength(0).ToString();
                    TY.Text = CurrentConfigs[PadName]["Top"].GetLength(1).ToString();

                }
                else CBTop.IsChecked = false;

                if (CurrentConfigs[PadName].ContainsKey("Bottom"))
                {
                    CBBottom.IsChecked = true;
                    BX.Text = CurrentConfigs[PadName]["Bottom"].GetLength(0).ToString();
                    BY.Text = CurrentConfigs[PadName]["Bottom"].GetLength(1).ToString();

                }
                else CBBottom.IsChecked = false;


                if (CurrentConfigs[PadName].ContainsKey("Center"))
                {
                    CBCenter.IsChecked = true;
                    CX.Text = CurrentConfigs[PadName]["Center"].GetLength(0).ToString();
                    CY.Text = CurrentConfigs[PadName]["Center"].GetLength(1).ToString();

                }
                else CBCenter.IsChecked = false;

                if (CurrentConfigs[PadName].ContainsKey("Left"))
                {
                    CBLeft.IsChecked = true;
                    LX.Text = CurrentConfigs[PadName]["Left"].GetLength(0).ToString();
                    LY.Text = CurrentConfigs[PadName]["Left"].GetLength(1).ToString();
                }
                else CBLeft.IsChecked = false;

                if (CurrentConfigs[PadName].ContainsKey("Right"))
                {
                    CBRight.IsChecked = true;
                    RX.Text = CurrentConfigs[PadName]["Right"].GetLength(0).ToString();
                    RY.Text = CurrentConfigs[PadName]["Right"].GetLength(1).ToString();
                }
                else CBRight.IsChecked = false;
                // From here on, edits to CurrentConfig change the same dictionary that
                // CurrentConfigs holds for this pad.
                CurrentConfig = CurrentConfigs[PadName];

                SetupPadButtons();
                SetRegionVisibility();
            }
            else
            {
                MatchConfigSizeToLayout();
                SetupPadButtons();
                SetRegionVisibility();
            }
        }

        /// <summary>
        /// Replaces CurrentConfig with empty grids, one per checked region, sized X by Y from its
        /// text boxes; a size of 0 gives an empty array and no buttons. Convert.ToInt32 depends on
        /// the boxes holding digits, which the input handlers further down restrict them to.
        /// </summary>
        private void MatchConfigSizeToLayout()
        {
            CurrentConfig = new Dictionary<string, PadKey[,]>();
            if (CBTop.IsChecked == true)
            {
                PadKey[,] config = new PadKey[Convert.ToInt32(TX.Text), Convert.ToInt32(TY.Text)];
                CurrentConfig.Add("Top", config);

            }
            if (CBBottom.IsChecked == true)
            {
                PadKey[,] config = new PadKey[Convert.ToInt32(BX.Text), Convert.ToInt32(BY.Text)];
                CurrentConfig.Add("Bottom", config);


            }
            if (CBCenter.IsChecked == true)
            {
                PadKey[,] config = new PadKey[Convert.ToInt32(CX.Text), Convert.ToInt32(CY.Text)];
                CurrentConfig.Add("Center", config);

            }
            if (CBLeft.IsChecked == true)
            {
                PadKey[,] config = new PadKey[Convert.ToInt32(LX.Text), Convert.ToInt32(LY.Text)];
                CurrentConfig.Add("Left", config);
            }
            if (CBRight.IsChecked == true)
            {
                PadKey[,] config = new PadKey[Convert.ToInt32(RX.Text), Convert.ToInt32(RY.Text)];
                CurrentConfig.Add("Right", config);

            }
        }

        /// <summary>
        /// Rebuilds the buttons from CurrentConfig: one horizontal row StackPanel per y in its region
        /// panel, one button per x, showing the mapped key as Md_NoteOn and Md_ControlChange write it.
        /// </summary>
        private void SetupPadButtons()
        {
            // Every region panel is cleared first, so regions no longer in CurrentConfig show no
            // leftover buttons.
            foreach (string region in Regions)
            {
                ((StackPanel)FindName(region)).Children.Clear();
            }
            foreach (KeyValuePair<string, PadKey[,]> kvp in CurrentConfig)
            {
                // The second dimension gives the rows and the first gives the buttons per row. A
                // [2, 3] grid shows 3 rows of 2, and the button at position 0 of row 1 is cell [0,
                // 1].
                for (int y = 0; y < kvp.Value.GetLength(1); y++)
                {
                    StackPanel row = new StackPanel() { Orientation = Orientation.Horizontal };
                    for (int x = 0; x < kvp.Value.GetLength(0); x++)
                    {
                        Button button = new Button() { Width = 30, Height = 30, Margin = new Thickness(2) };
                        PadKey padKey = kvp.Value[x, y];
                        if (padKey != null)
                        {
                            // A control-change mapping shows its stored text. A note shows its
                            // pitch name with Neg as - and Sharp as #, so CNeg1 appears as C-1.
                            button.Content = string.IsNullOrEmpty(padKey.MidiConfigString) ? padKey.Pitch.ToString().Replace("Neg", "-").Replace("Sharp", "#") : padKey.MidiConfigString;
                        }
                        button.Click += XButton_Click;
                        row.Children.Add(button);
                    }
                    ((StackPanel)FindName(kvp.Key)).Children.Add(row);
                }
            }
        }

        /// <summary>
        /// Hidden, unlike Collapsed, keeps an unchecked region's space in the layout.
        /// </summary>
        private void SetRegionVisibility()
        {

            if (CBTop.IsChecked == true)
            {
                Top.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                Top.Visibility = System.Windows.Visibility.Hidden;

            }

            if (CBBottom.IsChecked == true)
            {
                Bottom.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                Bottom.Visibility = System.Windows.Visibility.Hidden;


            }
            if (CBCenter.IsChecked == true)
            {
                Center.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                Center.Visibility = System.Windows.Visibility.Hidden;


            }
            if (CBLeft.IsChecked == true)
            {
                Left.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                Left.Visibility = System.Windows.Visibility.Hidden;

            }
            if (CBRight.IsChecked == true)
            {
                Right.Visibility = System.Windows.Visibility.Visible;

            }
            else
            {
                Right.Visibility = System.Windows.Visibility.Hidden;

            }
        }

        /// <summary>
        /// Only remembers the button; the mapping is made when the next MIDI message arrives.
        /// </summary>
        private void XButton_Click(object sender, RoutedEventArgs e)
        {

            LastClicked = (Button)sender;


        }


        /// <summary>
        /// Reads Pads.conf from a folder named after the running application under local
        /// application data. A missing or empty file starts an empty set of mappings.
        /// </summary>
        private void LoadConfigFile()
        {
            if (File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), System.AppDomain.CurrentDomain.FriendlyName, "Pads.conf")))
            {

                using (StreamReader r = new StreamReader(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), System.AppDomain.CurrentDomain.FriendlyName, "Pads.conf")))
                {
                    string json = r.ReadToEnd();
                    if (!string.IsNullOrEmpty(json))
                    {
                        var data = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, PadKey[,]>>>(json);
                        CurrentConfigs = data;
                    }
                    else
                    {
                        CurrentConfigs = new Dictionary<string, Dictionary<string, PadKey[,]>>();
                    }
                }
            }
            else
            {
                CurrentConfigs = new Dictionary<string, Dictionary<string, PadKey[,]>>();
            }
            // Built-in mappings are added only for pads not already in the file, so a saved
            // mapping always takes precedence. This merge also runs when Pads.conf does not exist.
            foreach (KeyValuePair<string, Dictionary<string, PadKey[,]>> pair in DataWrangler.StandartMappings)
            {
                if (!CurrentConfigs.ContainsKey(pair.Key))
                {
                    CurrentConfigs.Add(pair.Key, pair.Value);
                }
            }
        }
        private void OnSave(object sender, RoutedEventArgs e)
        {
            SaveConfig();
        }

        /// <summary>
        /// Stores CurrentConfig for PadName and closes the window. If no pad in CurrentPads has
        /// that name, nothing is written, but the window still closes. For a non-virtual pad with
        /// unmapped cells it asks once: No returns and leaves the window open, and Yes saves
        /// despite any further gaps. A virtual pad instead has every cell replaced by a generated
        /// key.
        /// </summary>
        private void SaveConfig()
        {
            // Makes the confirmation appear only once, however many cells are null.
            bool ask = true;
            if (DataWrangler.CurrentPads.Any(p => p.Value.Name == PadName))
            {
                if (!DataWrangler.CurrentPads.First(p => p.Value.Name == PadName).Value.IsVirtual)
                {

                    foreach (PadKey[,] padkeys in CurrentConfig.Values)
                    {
                        for (int i = 0; i < padkeys.GetLength(0); i++)
                        {
                            for (int j = 0; j < padkeys.GetLength(1); j++)
                            {
                                if (padkeys[i, j] == null)
                                {
                                    if (ask)
                                    {
                                        if (MessageBox.Show("Not all buttons are mapped. Are you sure you whant to save the changes?", "Missing button mapping", System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.No)
                                        {
                                            return;
                                        }
                                        else { ask = false; }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (string dictionaryKey in CurrentConfig.Keys)
                    {

                        for (int i = 0; i < CurrentConfig[dictionaryKey].GetLength(0); i++)
                        {
                            for (int j = 0; j < CurrentConfig[dictionaryKey].GetLength(1); j++)
                            {
                                // Each cell gets its region number, x and y joined by semicolons,
                                // so Center cell [1, 2] becomes 2;1;2; any earlier mapping in that
                                // cell is replaced.
                                CurrentConfig[dictionaryKey][i, j] = new PadKey(Pitch.CNeg1, Channel.Channel1, Regions.IndexOf(dictionaryKey).ToString() + ";" + i.ToString() + ";" + j.ToString());
                            }
                        }
                    }
                }
                if (CurrentConfigs.ContainsKey(PadName)) { CurrentConfigs[PadName] = CurrentConfig; }
                else
                {
                    CurrentConfigs.Add(PadName, CurrentConfig);

                }
                // Overwrites Pads.conf with the mappings of every pad, not only this one.
                using (StreamWriter w = new StreamWriter(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), System.AppDomain.CurrentDomain.FriendlyName, "Pads.conf")))
                {
                    string json = JsonConvert.SerializeObject(CurrentConfigs);

                    w.Write(json);
                }
                // Hands the new grids to the live pad so they apply without reloading the file.
                DataWrangler.CurrentPads.First(p => p.Value.Name == PadName).Value.ButtonMapping = CurrentConfig;

            }
            this.Close();
        }
        private void OnCancel(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CB_CheckedChanged(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Stores a control-change message in the selected cell. The row panel's parent is the
        /// region panel, whose Name is the region key. x is the button's index in its row and y is
        /// the row's index, matching SetupPadButtons.
        /// </summary>
        private void Md_ControlChange(object sender, ControlChangeMessage e)
        {
            if (LastClicked == null)
            {
                return;
            }
            // Dispatcher.Invoke runs the update on the window's thread, which owns the buttons,
            // and blocks the MIDI handler until the update finishes.
            Dispatcher.Invoke(() =>
            {
                StackPanel sp = (StackPanel)LastClicked.Parent;
                StackPanel parent = (StackPanel)sp.Parent;

                string key = parent.Name;
                int x = sp.Children.IndexOf(LastClicked);
                int y = parent.Children.IndexOf(sp);
                CurrentConfig[key][x, y] = new PadKey()
                {
                    MidiConfigString = e.Control.ToString(),
                    Channel = e.Channel,
                    Device = e.Device
                };

                LastClicked.Content = e.Control.ToString();
            });
        }
        /// <summary>
        /// Stores a note-on message in the selected cell, keyed by pitch, channel and device, and
        /// shows the pitch name the same way SetupPadButtons does.
        /// </summary>
        private void Md_NoteOn(object sender, NoteOnMessage e)
        {
            if (LastClicked == null)
            {
                return;
            }
            Dispatcher.Invoke(() =>
            {

                StackPanel sp = (StackPanel)LastClicked.Parent;
                StackPanel parent = (StackPanel)sp.Parent;

                string key = parent.Name;
                int x, y;
                // If the region panel is not horizontal, x and y follow SetupPadButtons, as in
                // Md_ControlChange. A horizontal region panel swaps them, so x becomes the row's
                // index and y the button's index within it.
                if (parent.Orientation != Orientation.Horizontal)
                {
                    x = sp.Children.IndexOf(LastClicked);

                    y = parent.Children.IndexOf(sp);
                }
                else
                {
                    y = sp.Children.IndexOf(LastClicked);
                    x = parent.Children.IndexOf(sp);
                }
                CurrentConfig[key][x, y] = new PadKey()
                {
                    Pitch = e.Pitch,
                    Channel = e.Channel,
                    Device = e.Device

                };


                LastClicked.Content = e.Pitch.ToString().Replace("Neg", "-").Replace("Sharp", "#");
            });
        }


        /// <summary>
        /// Rejects typed text that contains anything but the digits 0 to 9.
        /// </summary>
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+"); //regex that matches disallowed text
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Writes 0 into a box that has been emptied, so MatchConfigSizeToLayout never gets empty
        /// text from it.
        /// </summary>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(((TextBox)sender).Text))
            {
                ((TextBox)sender).Text = "0";
            }

        }


        /// <summary>
        /// After confirmation, rebuilds the grids from the layout controls, then carries over every
        /// cell that lies inside both the old and the new grid of a region that is still checked.
        /// For example, Top going from [3, 2] to [2, 4] keeps cells [0..1, 0..1] and leaves the new
        /// rows 2 and 3 null. Regions that were unchecked lose their mappings.
        /// </summary>
        private void OnLayoutApply(object sender, RoutedEventArgs e)
        {

            if (MessageBox.Show("Appling a new layout will earase all button mappings." + Environment.NewLine + "Do you want to proceed?", "Apply new layout", System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
            {
                Dictionary<string, PadKey[,]> oldConfig = CurrentConfig;

                MatchConfigSizeToLayout();
                SetRegionVisibility();

                foreach (KeyValuePair<string, PadKey[,]> kvp in oldConfig)
                {
                    if (CurrentConfig.ContainsKey(kvp.Key))
                    {
                        for (int i = 0; i < CurrentConfig[kvp.Key].GetLength(0); i++)
                        {
                            for (int j = 0; j < CurrentConfig[kvp.Key].GetLength(1); j++)
                            {
                                if (kvp.Value.GetLength(0) > i)
                                {
                                    if (kvp.Value.GetLength(1) > j)
                                    {
                                        CurrentConfig[kvp.Key][i, j] = kvp.Value[i, j];
                                    }
                                }
                            }
                        }
                    }
                }
                SetupPadButtons();
            }


        }

        /// <summary>
        /// While Ctrl, Alt or Shift is down, every key is swallowed. Otherwise only keys whose name
        /// starts with D and a digit (the main-row digit keys), Back, Delete, Left or Right get
        /// through, so number pad keys and letters are blocked.
        /// </summary>
        private void PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt) || Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                e.Handled = true;
            }
            else
            {
                Regex regex = new Regex(@"^((D[0-9]+)|Back|Delete|Left|Right)");
                string t = e.Key.ToString();
                e.Handled = !regex.IsMatch(t);
            }
        }

        /// <summary>
        /// Imports a grid written by OnExportConfigFromFile into this pad. Everything after the
        /// first ';' is read as JSON, so the text must contain a ';', and the pad name written
        /// before it is ignored. SaveConfig then stores the grid as this pad's mapping.
        /// </summary>
        private void OnLoadConfigFromFile(object sender, RoutedEventArgs e)
        {

            if (!string.IsNullOrEmpty(TBConfigFilePath.Text))
            {

                using (StreamReader r = new StreamReader(TBConfigFilePath.Text))
                {
                    string text = r.ReadToEnd();
                    string json= text.Split(new[] { ';' }, 2)[1];
                    CurrentConfig = JsonConvert.DeserializeObject<Dictionary<string, PadKey[,]>>(json);
                    SaveConfig();
                    LoadConfig();
                }
            }
        }
        /// <summary>
        /// Writes this pad's name followed by ';' on one line and the JSON of CurrentConfig on the
        /// next, which is the layout OnLoadConfigFromFile splits on. Any exception is passed to
        /// Reporting.Report together with this method's name.
        /// </summary>
        private void OnExportConfigFromFile(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();

                saveFileDialog.Filter = "Pad config Files (*.hpc)|*.hpc";
                saveFileDialog.DefaultExt = "lfo";
                saveFileDialog.AddExtension = true;

                if (saveFileDialog.ShowDialog() == true)
                {
                    using (StreamWriter w = new StreamWriter(saveFileDialog.FileName))
                    {
                        w.WriteLine(PadName+";");
                        string json = JsonConvert.SerializeObject(CurrentConfig);

                        w.WriteLine(json);
                        w.Flush();

                    }
                }
            }
            catch (Exception ex)
            {
                Reporting.Report($"{MethodBase.GetCurrentMethod().Name}:{ex.Message}");
            }
        }
        /// <summary>
        /// Only puts the chosen .hpc path into TBConfigFilePath; the file is read later, when
        /// OnLoadConfigFromFile runs.
        /// </summary>
        private void OnSelectConfigFilePath(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();

                openFileDialog.Filter = "Config Files (*.hpc)|*.hpc";
                if (openFileDialog.ShowDialog() == true)
                {
                    TBConfigFilePath.Text = openFileDialog.FileName;
                }
            }
            catch (Exception ex)
            {
                Reporting.Report($"{MethodBase.GetCurrentMethod().Name}:{ex.Message}");
            }
        }
    }
}
