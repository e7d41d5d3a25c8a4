/*
 * Extends the NAudio WaveOut output device with a Name that raises PropertyChanged when set, so
 * bound UI can show and refresh it; playback comes entirely from the WaveOut base.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using NAudio.Wave;

namespace LaunchPadForOBS_5
{
    public class SoundOut : WaveOut, INotifyPropertyChanged
    {
        private string name;
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                NotifyPropertyChanged("Name");
            }
        }

    }
}
