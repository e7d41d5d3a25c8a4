/*
 * Settings window that binds its check boxes to application settings and lets the user ban
 * connected MIDI pads. The window is its own DataContext, so each bool property reads and writes
 * Properties.Settings.Default directly and raises PropertyChanged. The Endpoints getter and
 * CheckBox_CheckedChanged merge the stored JSON endpoint list with localhost and the host's IPv4
 * addresses in the same way. The constructor reads BannedPads.conf into two list boxes, the arrow
 * buttons move names between them, and ON_OK writes the file back, updates Ignored on the current
 * pads, saves all settings and closes.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LaunchPadForOBS_5
{
    /// <summary>
    /// Interaction logic for GeneralSettings.xaml
    /// </summary>
    public partial class GeneralSettings : Window, System.ComponentModel.INotifyPropertyChanged
    {
        DataWrangler dataWrangler;
        //the names BannedPads.conf held when the window opened
        string[] bannedPads;

        /// <summary>
        /// These setters change settings in memory only. Nothing is persisted until Save runs in
        /// ON_OK.
        /// </summary>
        public bool ReportErrors { get { return Properties.Settings.Default.ReportErorrs; } set { Properties.Settings.Default.ReportErorrs = value; OnPropertyChanged(); } }
        public bool AutoConnect { get { return Properties.Settings.Default.AutoConnect; } set { Properties.Settings.Default.AutoConnect = value; OnPropertyChanged(); } } 
        public bool AutoWebserver { get { return Properties.Settings.Default.AutoWebserver; } set { Properties.Settings.Default.AutoWebserver = value; OnPropertyChanged(); } }
        public bool AutoLoadButtonConfig { get { return Properties.Settings.Default.AutoLoadButtonConfig; } set { Properties.Settings.Default.AutoLoadButtonConfig = value; OnPropertyChanged(); } }
        public bool ReloadConfig { get { return Properties.Settings.Default.ReloadConfig; } set { Properties.Settings.Default.ReloadConfig = value; OnPropertyChanged(); } }
        public List<ServerEndPoint> Endpoints
        {
            get
            {
                // A missing or empty setting deserializes to null, so the list is created below.
                var endpoints = JsonConvert.DeserializeObject<List<ServerEndPoint>>(Properties.Settings.Default.Endpoints);

                if (endpoints == null)
                {
                    endpoints = new List<ServerEndPoint>();
                }

                var addresses = GetLocalIPAddresses();

                // Localhost on port 5005 is added enabled, and each local IPv4 address not yet
                // listed is added disabled. Matching is by IP only, so an entry already stored
                // with another port is kept and no second one is added.
                if (!endpoints.Any(ep => ep.IP == "localhost"))
                {
                    endpoints.Add(new ServerEndPoint("localhost", "5005", true));
                }

                foreach (var addr in addresses)
                {
                    if (!endpoints.Any(ep => ep.IP == addr))
                    {
                        endpoints.Add(new ServerEndPoint(addr, "5005", false));
                    }
                }

                // The merged list is written back without Save, so reading the property also
                // updates the in-memory setting.
                Properties.Settings.Default.Endpoints = JsonConvert.SerializeObject(endpoints);

                return endpoints;
            }

            set
            {
                Properties.Settings.Default.Endpoints = JsonConvert.SerializeObject(value);
                Properties.Settings.Default.Save();
                OnPropertyChanged();
            }
        }

        public static string[] GetLocalIPAddresses()
        {
            // Only InterNetwork, that is IPv4, addresses from resolving the host's own name are
            // returned.
            return System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList.Where(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).Select(a => a.ToString()).ToArray();
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        public GeneralSettings(DataWrangler dataWrangler)
        {
            // DataContext is set before InitializeComponent so the bindings declared in XAML
            // resolve against this window.
            DataContext = this;
            InitializeComponent();
            this.dataWrangler = dataWrangler;
            if(!File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppDomain.CurrentDomain.FriendlyName, "BannedPads.conf")))
            {
                File.Create(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppDomain.CurrentDomain.FriendlyName, "BannedPads.conf")).Close();
            }
            using (var sr = new StreamReader(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppDomain.CurrentDomain.FriendlyName, "BannedPads.conf")))
            {
                // With the file holding "A,B", where pad A is connected and B is not, A goes into
                // the banned list and B appears in neither list. ON_OK then keeps B banned.
                bannedPads = sr.ReadToEnd().Split(',');

                foreach (MidiDevice pad in dataWrangler.MidiWrapper.MidiDevices)
                {
                    // A name counts as banned only on an exact, case-sensitive match.
                    if(bannedPads.Any(bp=>bp == pad.Name))
                    {
                        LBBannedPads.Items.Add(pad.Name);
                    }
                    else
                    {
                        LBAvailablePads.Items.Add(pad.Name);
                    }
                }
            }
        }

        private void ON_OK(object sender, RoutedEventArgs e)
        {
            // The whole file is rewritten from the banned list box and the pads banned earlier
            // that are not connected now, which are in neither list box and so stay banned.
            using(var sw = new StreamWriter(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppDomain.CurrentDomain.FriendlyName, "BannedPads.conf")))
            {
                var bp = LBBannedPads.Items.OfType<Object>().Select(item => item.ToString()).Concat(bannedPads.Where(name => name != "" && !LBAvailablePads.Items.Contains(name) && !LBBannedPads.Items.Contains(name))).ToArray();
                sw.Write(String.Join(",", bp));
            }
            // Only pads already in CurrentPads get their Ignored flag updated; setting Ignored
            // also forces Active off, and clearing it turns Active back on.
            foreach (KeyValuePair<int,MidiDevice> pad in dataWrangler.CurrentPads)
            {
                if (LBBannedPads.Items.Contains(pad.Value.Name))
                {
                    pad.Value.Ignored = true;
                }
                else
                {
                    pad.Value.Ignored = false;
                }
            }
            Properties.Settings.Default.AutoConnect = AutoConnect;
            // This also persists endpoint changes that CheckBox_CheckedChanged wrote into the
            // settings.
            Properties.Settings.Default.Save();
            this.Close();
        }

        private void OnDown_Click(object sender, RoutedEventArgs e)
        {
            if(LBAvailablePads.SelectedIndex == -1)
            {
                return;
            }
            // Add runs before Remove because SelectedItem no longer refers to the item once it has
            // left the list.
            LBBannedPads.Items.Add(LBAvailablePads.SelectedItem);
            LBAvailablePads.Items.Remove(LBAvailablePads.SelectedItem);
        }

        private void OnUp_Click(object sender, RoutedEventArgs e)
        {
            if (LBBannedPads.SelectedIndex == -1)
            {
                return;
            }
            // Same ordering as OnDown_Click, in the other direction.
            LBAvailablePads.Items.Add(LBBannedPads.SelectedItem);
            LBBannedPads.Items.Remove(LBBannedPads.SelectedItem);
        }

        private void CheckBox_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // The list is rebuilt exactly as the Endpoints getter does, so the entry behind the
            // clicked check box exists in it.
            var endpoints = JsonConvert.DeserializeObject<List<ServerEndPoint>>(Properties.Settings.Default.Endpoints);

            if (endpoints == null)
            {
                endpoints = new List<ServerEndPoint>();
            }

            var addresses = GetLocalIPAddresses();

            if (!endpoints.Any(ep => ep.IP == "localhost"))
            {
                endpoints.Add(new ServerEndPoint("localhost", "5005", true));
            }

            foreach (var addr in addresses)
            {
                if (!endpoints.Any(ep => ep.IP == addr))
                {
                    endpoints.Add(new ServerEndPoint(addr, "5005", false));
                }
            }

            // The entry is found by both the IP and the Port of the ServerEndPoint bound to the
            // clicked CheckBox. With localhost:5005 unchecked, that entry's IsEnabled becomes
            // false.
            endpoints.First(ep => ep.IP == ((ServerEndPoint)((CheckBox)e.OriginalSource).DataContext).IP && ep.Port == ((ServerEndPoint)((CheckBox)e.OriginalSource).DataContext).Port).IsEnabled = ((CheckBox)e.OriginalSource).IsChecked.Value;

            // Not saved here. Save happens in ON_OK.
            Properties.Settings.Default.Endpoints = JsonConvert.SerializeObject(endpoints);
        }
    }

    //An address and port the webserver can listen on
    public class ServerEndPoint
    {
        public string IP { get; set; }
        public string Port { get; set; }
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Json.NET uses this constructor and then sets the properties when reading the endpoint
        /// list.
        /// </summary>
        public ServerEndPoint()
        {
        }

        public ServerEndPoint(string ip, string port, bool isEnabled)
        {
            IP = ip;
            Port = port;
            IsEnabled = isEnabled;
        }
    }
}
