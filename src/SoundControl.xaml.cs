/*
 * Plays a looping background track from an embedded resource and lets a checkbox mute it. On
 * Loaded the resource stream is given to MainMedia with autoplay on, and the checkbox handlers are
 * attached. Checking the box mutes and unchecking unmutes, which also mutes or unmutes
 * MediaElements among the parent Canvas's children and plays a matching storyboard. MainMediaEnded
 * restarts playback so the track repeats.
 */
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Resources;

namespace Boxball
{
    public partial class SoundControl : UserControl
    {
        public SoundControl()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(SoundControl_Loaded);
        }

        private void SoundControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The manifest name is the namespace plus the file name. GetManifestResourceStream
            // returns null when no resource has that name.
            Stream fs = Assembly.GetExecutingAssembly().GetManifestResourceStream("Boxball.Sound1.mp3");
            
            MainMedia.SetSource(fs);
            MainMedia.AutoPlay = true;

            // The handlers are attached on Loaded, so checkbox changes before then do not reach
            // SoundChecker.
            SoundCheckBox.Checked+=new RoutedEventHandler(SoundCheckBox_Checked);
            SoundCheckBox.Unchecked += new RoutedEventHandler(SoundCheckBox_Unchecked);
        }

        private void SoundCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecked means sound on: the checked state is the muted state.
            SoundChecker(true);
            OnVolumeStoryBoard.Begin();
        }

        private void SoundCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SoundChecker(false);
            OffVolumeStoryBoard.Begin();
        }

        private void CheckBoxClick(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// MainMedia is affected, and so are the MediaElements that are direct children of a parent
        /// Canvas.
        /// </summary>
        private void SoundChecker(bool isSoundOn)
        {
            MainMedia.IsMuted = !isSoundOn;
            // If the parent is not a Canvas, only MainMedia changes.
            Canvas parentCanvas = this.Parent as Canvas;
            if (parentCanvas != null)
            {
                foreach (UIElement element in parentCanvas.Children)
                {
                    MediaElement mediaElement = element as MediaElement;
                    if (mediaElement != null)
                    {
                        if (isSoundOn)
                        {
                            mediaElement.IsMuted = false;
                            continue;
                        }
                        if (!isSoundOn)
                        {
                            mediaElement.IsMuted = true;
                            continue;
                        }
                    }
                }
            }

            
        }

        private void MainMediaEnded(object sender, RoutedEventArgs e)
        {
            // Stop returns the position to the start, so Play begins the track again and it loops.
            MainMedia.Stop();
            MainMedia.Play();
        }
    }
}
