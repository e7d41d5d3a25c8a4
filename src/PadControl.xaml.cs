/*
 * Builds a WPF pad surface from a MIDI device's button mapping and relays button clicks. For each
 * mapping entry, LoadMapping uses UIHelper.FindChild to find the StackPanel whose name equals the
 * entry key. It then fills that panel with one horizontal row of XButtons per y index, x buttons
 * wide. Every button carries its region key and grid point, is indexed in Buttons, and on click
 * raises OnButtonClick with that pair. LoadMapping runs from the constructor and can be called
 * again to rebuild the pads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Reflection;

namespace LaunchPadForOBS_5
{
    /// <summary>
    /// Interaction logic for PadControl.xaml
    /// </summary>
    public partial class PadControl : UserControl, INotifyPropertyChanged
    {
        private MidiDevice midiDevice;
        private bool active = true;
        /// <summary>
        /// Menu handed in by the constructor and attached to every pad button, so all pads share
        /// this one instance.
        /// </summary>
        private ContextMenu ContextMenu;
        /// <summary>
        /// Maps a region key, then a grid point, to the button built for it; LoadMapping rebuilds
        /// it from scratch on each call.
        /// </summary>
        public Dictionary<string, Dictionary<Point, Button>> Buttons = new Dictionary<string, Dictionary<Point, Button>>();

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The setters below pass explicit names so that XAML bindings on MidiDevice and Active
        /// refresh.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public MidiDevice MidiDevice
        {
            get
            {
                return midiDevice;
            }

            set
            {
                midiDevice = value;
                OnPropertyChanged("MidiDevice");
            }
        }

        public bool Active
        {
            get
            {
                return active;
            }
            set
            {
                active = value;
                OnPropertyChanged("Active");
            }
        }

        public PadControl(MidiDevice midiDevice, ContextMenu contextMenu)
        {
            // Set before InitializeComponent so that bindings declared in the XAML resolve against
            // this control's own properties from the start.
            this.DataContext = this; // to make binding works
            InitializeComponent();
            MidiDevice = midiDevice;
            ContextMenu = contextMenu;
            // Must come after MidiDevice and ContextMenu are assigned, since every button is wired
            // to both.
            LoadMapping();
        }

        public void LoadMapping()
        {

            // clear mapping
            Center.Children.RemoveRange(0, Center.Children.Count);
            // Emptying the five region panels and the index first keeps a repeated call from
            // stacking a second copy of every button.
            Top.Children.RemoveRange(0, Top.Children.Count);
            Bottom.Children.RemoveRange(0, Bottom.Children.Count);
            Left.Children.RemoveRange(0, Left.Children.Count);
            Right.Children.RemoveRange(0, Right.Children.Count);

            Buttons.Clear();

            // create mapping

            try
            {


                foreach (var item in MidiDevice.ButtonMapping)
                {

                    // The mapping key doubles as the Name of the target panel, and only an element
                    // whose type is exactly StackPanel matches.
                    var target = UIHelper.FindChild(PadContainer, item.Key, typeof(StackPanel)) as StackPanel;

                    // Dimension 1 gives the rows and dimension 0 the columns: an array sized [8,
                    // 2] yields two rows of eight buttons, with points (0,0) to (7,1).
                    for (int y = 0; y < item.Value.GetLength(1); y++)
                    {
                        var stackPanel = new StackPanel();
                        stackPanel.Orientation = Orientation.Horizontal;
                        for (int x = 0; x < item.Value.GetLength(0); x++)
                        {
                            var xBtn = new XButton
                            {
                                Height = 30,
                                Width = 30,
                                Margin = new Thickness(2)
                            };
                            xBtn.Click += XButton_Click;
                            xBtn.ContextMenu = ContextMenu;
                            xBtn.Style = Resources["PadButtonStyle"] as Style;

                            stackPanel.Children.Add(xBtn);
                            // The key and point travel with the button, so XButton_Click can
                            // report which pad was pressed without a lookup.
                            xBtn.Description = new KeyValuePair<string, Point>(item.Key, new Point(x, y));
                            if (!Buttons.ContainsKey(item.Key))
                            {
                                Buttons.Add(item.Key, new Dictionary<Point, Button>());
                            }
                            Buttons[item.Key].Add(new Point(x, y), xBtn);

                            // Disabled buttons stay in the grid and in Buttons, which keeps the
                            // layout intact, but they cannot raise clicks.
                            if (MidiDevice.ButtonMapping[item.Key][x, y] == null) // being null means that this button is not being used
                            {
                                xBtn.IsEnabled = false;
                            }

                        }
                        // If no panel is named after the key, target is null and this throws. The
                        // catch then reports it, and buttons added before the failure remain.
                        target.Children.Add(stackPanel);

                    }

                }

                // Forces a measure and arrange pass so the new buttons have their sizes right
                // after loading.
                UpdateLayout();
            }
            catch (Exception e)
            {
                // The error is reported with the method name and swallowed, so a bad mapping
                // leaves a partial pad instead of failing the constructor.
                Reporting.Report(MethodBase.GetCurrentMethod().Name + ":" + e.Message);
            }


        }

        /// <summary>
        /// Carries the region key and grid point of the clicked pad.
        /// </summary>
        public event EventHandler<KeyValuePair<string, Point>> OnButtonClick;

        private void XButton_Click(object sender, RoutedEventArgs e)
        {
            // The sender is an XButton here because this handler is attached only in LoadMapping.
            OnButtonClick?.Invoke(this, (sender as XButton).Description);
        }

    }

    /// <summary>
    /// Extension helper for locating a named element inside a visual tree.
    /// </summary>
    public static class UIHelper
    {

        /// <summary>
        /// Finds a Child of a given item in the visual tree. 
        /// </summary>
        /// <param name="reference">A parent of the queried item.</param>
        /// <param name="childName">x:Name or Name of child. </param>
        /// <param name="childType">The type of the queried item.</param>
        /// <returns>The first child item that matches the submitted type and name. 
        /// If not matching item can be found, 
        /// null is being returned.</returns>
        public static DependencyObject FindChild(this DependencyObject reference, string childName, Type childType)
        {
            DependencyObject foundChild = null;
            if (reference != null)
            {
                // Searches depth first: a child of another type is searched recursively before its
                // next sibling is checked.
                int childrenCount = VisualTreeHelper.GetChildrenCount(reference);
                for (int i = 0; i < childrenCount; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(reference, i);
                    // If the child is not of the request child type child
                    if (child.GetType() != childType)
                    {
                        // recursively drill down the tree
                        foundChild = FindChild(child, childName, childType);
                        // Stops at the first hit from a subtree, so the earliest match in tree
                        // order wins.
                        if (foundChild != null)
                        {
                            break;
                        }
                    }
                    else
                    {

                        // A child of the exact type but with a different name is passed over
                        // without searching inside it. An empty name accepts the first child of
                        // that type.
                        if (!string.IsNullOrEmpty(childName))
                        {
                            var frameworkElement = child as FrameworkElement;
                            // If the child's name is set for search
                            if (frameworkElement != null && frameworkElement.Name == childName)
                            {
                                // if the child's name is of the request name
                                foundChild = child;
                                break;
                            }
                        }
                        else
                        {
                            // child element found.
                            foundChild = child;
                            break;
                        }
                    }
                }
            }
            // Null when reference is null, has no children, or nothing matched.
            return foundChild;
        }
    }
}
