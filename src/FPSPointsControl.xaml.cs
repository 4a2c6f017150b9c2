/*
 * Shows a frames-per-second readout and works out from it how many points a click is worth. Each
 * Fps assignment updates both the text and PointsForClick.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Boxball
{
    public partial class FPSPointsControl : UserControl
    {
        private int fps;

        public int Fps
        {
            get
            {
                return fps;
            }
            set
            {
                fps = value;
                FPSTextBlock.Text = "FPS: " + fps;

                // At 30 fps or more a click is worth the frame rate itself (45 fps gives 45
                // points); below 30 it is worth 0.
                if (fps >= 30)
                {
                    PointsForClick = fps;
                }
                else
                {
                    PointsForClick = 0;
                }
            }
        }

        private int pointsForClick;

        public int PointsForClick
        {
            get
            {
                return pointsForClick;
            }
            set
            {
                pointsForClick = value;
            }
        }
        public FPSPointsControl()
        {
            // Required to initialize variables
            InitializeComponent();
        }
    }
}
