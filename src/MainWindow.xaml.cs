/*
 * Shows the pads in the main window and wires its menu buttons to one DataWrangler. At startup it
 * creates the config folder, routes error reports to the status text and finds the MIDI pads. It
 * then connects to OBS and starts the web servers if the settings ask for that. Each COMServer
 * adds web pads to its WebPads collection, and a change there runs UpdatePads on the UI thread,
 * which merges MIDI and web pads and redraws them. ShowPads rebuilds every pad's controls and runs
 * again after each dialog, load and reload.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace LaunchPadForOBS_5
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// This one instance holds the pads and the OBS connection, and every dialog is given it.
        /// </summary>
        private DataWrangler dataWrangler = new DataWrangler();
        /// <summary>
        /// Only servers whose Start succeeded. UpdatePads reads their web pads, and they are
        /// stopped when the window closes.
        /// </summary>
        private List<COMServer> servers = new List<COMServer>();

        public MainWindow()
        {
            InitializeComponent();
            // Every .conf and .lfo file lives in this folder, so it must exist first.
            Directory.CreateDirectory(DataWrangler.Folder);
            // Reports can come from pool threads, so the status text is set through the
            // Dispatcher.
            Reporting.ExceptionThrown += (sender, text) => Dispatcher.BeginInvoke(new Action(() => TBStatus.Text = text));
            if (Properties.Settings.Default.ReportErorrs)
            {
                // Registration runs on a pool thread so the window does not wait for it.
                Task.Run(() => Reporting.Register());
            }
            // Pads are found before connecting, so they are shown even if the connection fails.
            RefreshPads();
            if (Properties.Settings.Default.AutoConnect)
            {
                Connect();
            }
            if (Properties.Settings.Default.AutoWebserver)
            {
                StartWebServer();
            }
        }

        private void Connect()
        {
            try
            {
                // Blocks the UI thread until OBS answers or the connection fails.
                dataWrangler.Connect(TBAddress.Text, PBPassword.Password);
                TBStatus.Text = "Connected";
            }
            catch (Exception ex)
            {
                Reporting.Report(MethodBase.GetCurrentMethod().Name + ":" + ex.Message);
                TBStatus.Text = ex.Message;
            }
        }

        //finds the MIDI pads again
        private void RefreshPads()
        {
            try
            {
                // A failing Setup is reported, and UpdatePads still runs with whatever MidiDevices
                // holds.
                dataWrangler.MidiWrapper.Setup();
            }
            catch (Exception ex)
            {
                Reporting.Report(MethodBase.GetCurrentMethod().Name + ":" + ex.Message);
            }
            UpdatePads();
        }

        private void UpdatePads()
        {
            dataWrangler.UpdatePads(servers.SelectMany(server => server.WebPads));
            ShowPads();
        }

        //one server per enabled endpoint of the general settings, localhost:5005 when none is stored
        private void StartWebServer()
        {
            // When the stored setting deserializes to null, one enabled endpoint, localhost:5005,
            // is used.
            var endpoints = JsonConvert.DeserializeObject<List<ServerEndPoint>>(Properties.Settings.Default.Endpoints) ?? new List<ServerEndPoint>() { new ServerEndPoint("localhost", "5005", true) };
            foreach (var endpoint in endpoints.Where(ep => ep.IsEnabled))
            {
                try
                {
                    // The port is stored as text; a port that is not a number throws and skips
                    // only this endpoint, because the catch is inside the loop.
                    var server = new COMServer(dataWrangler, endpoint.IP, Convert.ToInt32(endpoint.Port));
                    server.WebPads.CollectionChanged += (sender, e) =>
                    {
                        // NewItems is null when items are removed or the collection is reset. Only
                        // added pads get a handler that sends color changes to this server as
                        // "name|Color|config|color|blinking".
                        foreach (MidiDevice pad in e.NewItems ?? Array.Empty<MidiDevice>())
                        {
                            pad.RequestSetVirtualButtonColor += (p, request) => server.Send(pad.Name + "|Color|" + request.ConfigString + "|" + request.Color + "|" + request.Blinking);
                        }
                        // the pads are drawn again once the collection has changed
                        Dispatcher.BeginInvoke(new Action(UpdatePads));
                    };
                    // Reloading the pad's config depends on the ReloadConfig setting, but the pads
                    // are redrawn either way.
                    server.RequestUIReload += (sender, pad) =>
                    {
                        if (Properties.Settings.Default.ReloadConfig)
                        {
                            dataWrangler.LoadPad(pad);
                        }
                        ShowPads();
                    };
                    // The server is added only after Start returns, so one that fails to start is
                    // never asked for pads or stopped.
                    server.Start();
                    servers.Add(server);
                }
                catch (Exception ex)
                {
                    Reporting.Report(MethodBase.GetCurrentMethod().Name + ":" + ex.Message);
                }
            }
        }

        //one GroupBox per pad, with its buttons drawn from its current mapping and lit
        private void ShowPads()
        {
            // Every control is built again, and the old controls are dropped along with their
            // handlers.
            PadPanel.Children.Clear();
            foreach (MidiDevice pad in dataWrangler.CurrentPads.Values)
            {
                var menu = new ContextMenu();
                var buttonSettings = new MenuItem() { Header = "Button settings" };
                // The menu is shared by all buttons of this pad; PlacementTarget is the XButton it
                // was opened on, read when the item is clicked.
                buttonSettings.Click += (sender, e) => ShowDialog(new ButtonSettings(pad, (XButton)menu.PlacementTarget, dataWrangler, dataWrangler.OBS));
                menu.Items.Add(buttonSettings);
                var padControl = new PadControl(pad, menu);
                // A click on a drawn button runs it just as a press on the pad would.
                padControl.OnButtonClick += (sender, button) => dataWrangler.RunButton(pad, button);
                var padSetup = new Button() { Content = "Pad setup", Margin = new Thickness(2) };
                padSetup.Click += (sender, e) => ShowDialog(new PadSetup(pad.Name, dataWrangler));
                var nickname = new Button() { Content = "Nickname", Margin = new Thickness(2) };
                nickname.Click += (sender, e) => ShowDialog(new NicknameEdit(pad));
                var groupBox = new GroupBox() { Margin = new Thickness(5), Content = new StackPanel() { Children = { padSetup, nickname, padControl } } };
                // The header is bound to the pad's NickName, not copied from it.
                groupBox.SetBinding(GroupBox.HeaderProperty, new Binding("NickName") { Source = pad });
                PadPanel.Children.Add(groupBox);
                // Lights are set after drawing, from each button's config text.
                dataWrangler.UpdateLights(pad);
            }
        }

        //after a dialog closes the pads are drawn again
        private void ShowDialog(Window dialog)
        {
            dialog.Owner = this;
            dialog.ShowDialog();
            // Redraws so that changes made in the dialog are shown.
            ShowPads();
        }

        private void OnConnect(object sender, RoutedEventArgs e)
        {
            Connect();
        }

        private void OnRefresh(object sender, RoutedEventArgs e)
        {
            RefreshPads();
        }

        private void OnLoadConfig(object sender, RoutedEventArgs e)
        {
            foreach (MidiDevice pad in dataWrangler.CurrentPads.Values)
            {
                // Reloads every pad's mapping and config from disk, whatever the auto-load setting
                // says.
                dataWrangler.LoadPad(pad);
            }
            ShowPads();
        }

        private void OnStartWebServer(object sender, RoutedEventArgs e)
        {
            // Starts a server for each enabled endpoint and adds each one that starts to servers.
            StartWebServer();
        }

        private void OnGeneralSettings(object sender, RoutedEventArgs e)
        {
            ShowDialog(new GeneralSettings(dataWrangler));
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            foreach (COMServer server in servers)
            {
                server.Stop();
            }
        }
    }
}
