/*
 * Runs a TCP server that web pads connect to, giving each accepted client its own background
 * thread that reads ASCII messages ending in "<EOM>". A CONNECTTOSERVER message adds the pad to
 * WebPads, or asks the UI to reload it if it is already known; Press messages go to the pad's
 * ButtonPress, and RePing clears its pending ping. A 500 ms timer pings every web pad and drops
 * any pad whose ping stays unanswered for 20 s. tcpClients and PingedPads are shared across
 * threads under locks, and WebPads changes on the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;

namespace LaunchPadForOBS_5
{
    public class COMServer : INotifyPropertyChanged
    {
        /// <summary>
        /// Keyed by the ManagedThreadId of the thread that handles the client, which is unique
        /// while that thread runs; HandleDevice adds the entry and removes it in its finally block.
        /// </summary>
        private Dictionary<string, TcpClient> tcpClients = new Dictionary<string, TcpClient>();
        private ObservableCollection<MidiDevice> webPads = new ObservableCollection<MidiDevice>();
        /// <summary>
        /// Maps a pad to the time of its oldest unanswered ping; an entry leaves when a RePing
        /// arrives or when the timer drops the pad after 20 s.
        /// </summary>
        public Dictionary<MidiDevice, DateTime> PingedPads = new Dictionary<MidiDevice, DateTime>();
        private TcpListener server;

        public DataWrangler DataWrangler;
        public Thread listen;
        private bool isRunning;
        private System.Timers.Timer CheckForWebPadTimer = new System.Timers.Timer();

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<MidiDevice> RequestUIReload;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public Dictionary<string, TcpClient> TcpClients
        {
            get { return tcpClients; }
            set { tcpClients = value; }
        }

        public ObservableCollection<MidiDevice> WebPads
        {
            get { return webPads; }
            set
            {
                webPads = value; NotifyPropertyChanged("WebPads");
            }
        }

        public bool IsRunning
        {
            get { return isRunning; }
            private set
            {
                isRunning = value;
                NotifyPropertyChanged("IsRunning");
            }
        }


        /// <summary>
        /// Only "localhost" is mapped by name; any other string must be an IP literal or
        /// IPAddress.Parse throws. The ping timer starts here, before Start, so pings run even with
        /// no client, and Send then discards them.
        /// </summary>
        public COMServer(DataWrangler datawrangler, string ip, int port)
        {
            DataWrangler = datawrangler;
            IPAddress ipAddress = ip == "localhost" ? IPAddress.Loopback : IPAddress.Parse(ip);
            server = new TcpListener(ipAddress, port);
            CheckForWebPadTimer.Elapsed += new ElapsedEventHandler(CheckForWebPadTimer_Elapsed);
            CheckForWebPadTimer.Interval = 500;
            CheckForWebPadTimer.Start();
        }

        private void CheckForWebPadTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping during the pass keeps a slow tick (Dispatcher.Invoke blocks) from
            // overlapping the next Elapsed, which would otherwise fire on another pool thread.
            CheckForWebPadTimer.Stop();
            try
            {
                // the client threads remove answered pings at the same time
                lock (PingedPads)
                {
                    // Runs backwards because entries are removed inside the loop; the key list is
                    // rebuilt on each step so index i matches what is left.
                    for (int i = PingedPads.Count - 1; i >= 0; i--)
                    {
                        var pad = PingedPads.Keys.ToList()[i];
                        // Example: a pad first pinged at 10:00:00 and never answered is dropped on
                        // the first tick after 10:00:20. If WebPads no longer holds that name,
                        // First throws and the catch below ends this pass.
                        if (PingedPads[pad] < DateTime.Now.AddSeconds(-20))
                        {
                            // WebPads is the UI's, so it changes on the UI thread
                            Application.Current.Dispatcher.Invoke(new Action(() => WebPads.Remove(WebPads.First(p => p.Name == pad.Name))));
                            PingedPads.Remove(pad);
                        }
                    }
                    foreach (MidiDevice webPad in WebPads.Where(P => P.IsWeb))
                    {
                        // No client ID is given, so every ping goes to the most recently listed
                        // client.
                        Send(webPad.Name + "|Ping");
                        // The time is set only on the first unanswered ping, so repeated pings
                        // don't push the 20 s limit back.
                        if (!PingedPads.ContainsKey(webPad))
                            PingedPads.Add(webPad, DateTime.Now);
                    }
                }
            }
            catch (Exception ex)
            {
                Reporting.Report("Timer_Elapsed:" + ex.Message);
            }
            // Reached after a caught exception too, so pinging never stops for good.
            CheckForWebPadTimer.Start();
        }

        public void Start()
        {
            // This must be set before the listener thread starts, because its loop runs only while
            // isRunning is true.
            IsRunning = true;
            server.Start();
            StartListener();
        }

        public void Stop()
        {
            try
            {
                // Stopping the listener makes the blocked AcceptTcpClient throw Interrupted, which
                // ends the listener loop.
                server.Stop();
                // Closing a client ends its handler's Read. Its finally then waits on this same
                // lock, so no entry is removed while the loop enumerates.
                lock (tcpClients)
                {
                    foreach (KeyValuePair<string, TcpClient> tcpClient in tcpClients)
                    {
                        tcpClient.Value.Close();
                    }
                }
            }
            catch (Exception) { }
            // The result is whether the listener thread is still alive at this moment; the
            // listener sets it false itself once the Interrupted error arrives.
            if (listen != null)
                IsRunning = listen.IsAlive;
            else
                IsRunning = false;
        }

        private void StartListener()
        {
            listen = new Thread(() =>
            {
                try
                {
                    while (isRunning)
                    {
                        Console.WriteLine("Waiting for a connection...");
                        TcpClient client = server.AcceptTcpClient();
                        Console.WriteLine("Connected!");

                        // Client threads are background threads so that open connections don't
                        // keep the process alive.
                        Thread t = new Thread(new ParameterizedThreadStart(HandleDevice))
                        {
                            IsBackground = true
                        };
                        t.Start(client);
                    }
                }
                catch (SocketException err)
                {
                    // Interrupted is what Stop produces; any other socket error is written to the
                    // console and also ends accepting.
                    if (err.SocketErrorCode == SocketError.Interrupted) IsRunning = false;
                    else
                        Console.WriteLine("SocketException: {0}", err);
                }
            });
            listen.Start();
        }

        public void HandleDevice(Object obj)
        {
            try
            {
                var client = (TcpClient)obj;
                lock (tcpClients)
                {
                    tcpClients.Add(Thread.CurrentThread.ManagedThreadId.ToString(), client);
                }
                var stream = client.GetStream();
                // A message longer than 256 bytes spans several reads and is joined through
                // pending.
                byte[] bytes = new byte[256];
                int i;
                string pending = "";

                while (client.Connected)
                {
                    while ((i = stream.Read(bytes, 0, bytes.Length)) != 0)
                    {
                        // Translate data bytes to a ASCII string. What follows the last <EOM> is a
                        // message that a later read completes.
                        string[] _received = (pending + Encoding.ASCII.GetString(bytes, 0, i)).Split("<EOM>");
                        // Example: a read of "A:Press:1<EOM>A:Pr" splits into "A:Press:1" and
                        // "A:Pr". The first is handled, and "A:Pr" waits until "ess:2<EOM>"
                        // arrives to complete it.
                        pending = _received.Last();
                        // Empty pieces, such as the one between "<EOM><EOM>", are skipped.
                        foreach (var item in _received.SkipLast(1).Where(m => m != ""))
                        {
                            if (item.StartsWith("CONNECTTOSERVER:"))
                            {
                                // The ID is the text between the first and second colon.
                                string ID = item.Split(':')[1];
                                // The reply is "ID;" followed by the whole message, with no <EOM>.
                                // For example, "CONNECTTOSERVER:pad1" gets the reply
                                // "pad1;CONNECTTOSERVER:pad1".
                                var message = Encoding.ASCII.GetBytes($"{item.Split(':')[1]};{item}");
                                stream.Write(message);
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    if (WebPads.All(p => p.Name != ID)) WebPads.Add(new MidiDevice(ID, null, true, true));
                                    else RequestUIReload?.Invoke(this, WebPads.First(wp => wp.Name == ID));
                                }));
                            }
                            else
                            {
                                //<Midiname>:<Type>:<key>
                                var content = item.Split(':');
                                // A message without a colon makes content[1] throw, and the outer
                                // catch then ends this connection.
                                if (content[1].StartsWith("Press"))
                                {
                                    var Padname = content[0];
                                    var key = content[2];
                                    // a pad that is no longer known (dropped after 20 s) presses nothing
                                    var Pad = WebPads.FirstOrDefault(pad => pad.Name == Padname);
                                    Pad?.ButtonPress(key);
                                }
                                else if (content[1].StartsWith("RePing"))
                                {
                                    // Removes every ping entry with this name, which resets that
                                    // pad's 20 s limit.
                                    lock (PingedPads)
                                    {
                                        foreach (var pad in PingedPads.Keys.Where(p => p.Name == content[0]).ToList())
                                            PingedPads.Remove(pad);
                                    }
                                }
                            }
                        }
                    }
                    // Read gives 0 once the client has closed its end, while Connected stays true
                    break;
                }
            }
            catch (Exception e)
            {
                Reporting.Report("Exception: " + e.ToString());
            }
            finally
            {
                // the connection is over: it is closed and no longer sent to
                ((TcpClient)obj).Close();
                // The finally block runs on the handler thread, so the thread id matches the key
                // added at the start.
                lock (tcpClients)
                {
                    tcpClients.Remove(Thread.CurrentThread.ManagedThreadId.ToString());
                }
            }
        }

        /// <summary>
        /// Appends the &lt;EOM&gt; terminator. A null ClientID targets the last key in Keys; with
        /// no clients that index is -1, the lookup throws, and the catch drops the message, as it
        /// does any failed write.
        /// </summary>
        public void Send(string Message, string ClientID = null)
        {
            try
            {
                Byte[] reply = Encoding.ASCII.GetBytes(Message + "<EOM>");
                lock (tcpClients)
                {
                    if (ClientID == null)
                        TcpClients[TcpClients.Keys.ToArray()[TcpClients.Count - 1]].GetStream().Write(reply, 0, reply.Length);
                    else
                        TcpClients[ClientID].GetStream().Write(reply, 0, reply.Length);
                }
            }
            catch (Exception)
            { }
        }
    }
}
