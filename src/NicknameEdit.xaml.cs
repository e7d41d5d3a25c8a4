/*
 * Dialog that shows a device's nickname in a text box and, on OK, writes the edited text back to
 * the device and closes.
 */
using System.Windows;
using System.Windows.Controls;

namespace LaunchPadForOBS_5
{
    /// <summary>
    /// Interaction logic for NicknameEdit.xaml
    /// </summary>
    public partial class NicknameEdit : Window
    {
        MidiDevice MidiDevice;

        public NicknameEdit(MidiDevice midiDevice)
        {
            InitializeComponent();
            this.MidiDevice = midiDevice;
            TBNickname.Text = midiDevice.NickName;
        }


        private void OnOK(object sender, RoutedEventArgs e)
        {
            // NickName raises PropertyChanged, so bound views update at once.
            this.MidiDevice.NickName = TBNickname.Text;
            this.Close();
        }
    }
}
