/*
 * Holds the total score and the best result and writes each into its text block when set. Every
 * Score assignment also starts ScoreUpStoryboard, even if the value did not change, while
 * BestResult updates the text without animation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Boxball
{
    public partial class ScoreControl : UserControl, IScoreable
    {
        private int score;

        public int Score
        {
            get
            {
                return score;
            }
            set
            {
                score = value;
                ScoreUpStoryboard.Begin();
                TotalScoreTextBlock.Text = "Total score: " + score;
            }
        }

        private int bestResult;

        public int BestResult
        {
            get
            {
                return bestResult;
            }
            set
            {
                bestResult = value;
                // The text is rewritten on every set, so the display always shows the stored
                // value.
                BestResutTextBlock.Text = "The best result: " + bestResult;
            }
        }

        public ScoreControl()
        {
            // Required to initialize variables
            InitializeComponent();
        }
    }
}
