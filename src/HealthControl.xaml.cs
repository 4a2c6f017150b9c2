using System;
using System.Windows.Controls;

namespace Boxball
{
    public partial class HealthControl : UserControl
    {
        private float currentHealthLevel;

        /// <summary>
        /// Every value is kept, so the page can find the level below 0.2 and end the game; the bar
        /// and the percentage show it within 0..1.
        /// </summary>
        public float CurrentHealthLevel
        {
            get
            {
                return currentHealthLevel;
            }
            set
            {
                currentHealthLevel = value;
                float shown = Math.Clamp(currentHealthLevel, 0f, 1f);

                // 250 matches the height of HealthLine in the XAML.
                HealthProgress.Height = 250 * shown;

                // Rounded, as 1 - 3 * 0.2 is a little below 0.4.
                HealthTextBlock.Text = "Health: " + (int)Math.Round(shown * 100) + "%";
            }
        }

        public HealthControl()
        {
            // Required to initialize variables
            InitializeComponent();
        }
    }
}
