/*
 * A WPF Button that carries extra values: a blinking colour that defaults to yellow, a colour, and
 * a description pairing a string with a point; this class only stores them and raises no change
 * notifications.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LaunchPadForOBS_5
{
    public class XButton : Button
    {
        public Color BlinkingColor { get; set; } = Colors.Yellow;
        private KeyValuePair<string, Point> description;
        private Color color;

        public KeyValuePair<string, Point> Description
        {
            get { return description; }
            set { description = value; }
        }

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }
    }
}
