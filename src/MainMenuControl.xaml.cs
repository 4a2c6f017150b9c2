/*
 * Plays an intro storyboard when loaded and shows the menu grid only after it finishes. The play
 * button hides the grid again.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Boxball
{
    public partial class MainMenuControl : UserControl
    {
        public MainMenuControl()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(MainMenuControl_Loaded);
        }

        private void MainMenuControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler is attached before Begin, so the completion is not missed.
            ShowMainMenuStoryboard.Completed+=new EventHandler(ShowMainMenuStoryboard_Completed);
            ShowMainMenuStoryboard.Begin();
        }

        private void ShowMainMenuStoryboard_Completed(object sender, EventArgs e)
        {
            // The menu becomes visible only once the intro animation has ended.
            MenuGrid.Visibility = System.Windows.Visibility.Visible;
        }

        private void PlayButtonClick(object sender, RoutedEventArgs e)
        {
            MenuGrid.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
