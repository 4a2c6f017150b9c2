/*
 * Tracks progress toward a score bonus. Each Score assignment compares the gain since the last
 * bonus with a 1000-point step and updates a 0–100% bar. When the step is reached it raises
 * ScoreUp with the bonus, resets the bar and plays an animation. Handlers are added and removed
 * under a lock, and the event is raised from a local copy of the delegate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Boxball
{
    public partial class ScoreUpControl : UserControl, IScoreable
    {
        /// <summary>
        /// Score at which the last bonus was paid, which is the base for measuring progress.
        /// </summary>
        private int lastScore;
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

                // Progress counts from a score set below the last bonus, as when a new game starts
                // from 0.
                if (score < lastScore)
                {
                    lastScore = score;
                }

                // Fraction of the 1000-point step reached, e.g. lastScore 2000 and score 2450 give
                // 0.45.
                float newProgress = (float)(score - lastScore) / 1000;

                if (newProgress >= 1)
                {
                    CurrentScoreProgress = 0;

                    // The bonus is a fifth of the gain since the last bonus: 1000 points give 200.
                    ScoreUpEventArgs e = new ScoreUpEventArgs((score - lastScore) / 5);
                    // Moving the base before raising the event means handlers see progress already
                    // restarted from this score.
                    lastScore = score;
                    OnScoreUp(e);

                    ScoreUpStoryboard.Begin();
                }
                else if ((newProgress - currentScoreProgress) * 100 >= 1)
                {
                    CurrentScoreProgress = newProgress;
                }
            }
        }

        private float currentScoreProgress;
        public float CurrentScoreProgress
        {
            get
            {
                return currentScoreProgress;
            }
            set
            {
                // Values outside 0–1 are ignored, leaving the bar and text unchanged.
                if (value >= 0 && value <= 1)
                {
                    currentScoreProgress = value;

                    // The bar is 250 units high when full, so 0.45 gives 112.5. The text
                    // truncates, so 0.459 shows "45%".
                    ScoreProgress.Height = 250 * currentScoreProgress;

                    ScoreProgressTextBlock.Text = ((int)(currentScoreProgress * 100)) + "%";

                    ScoreProgressValueChangedStorybaord.Begin();
                }
            }
        }

        /// <summary>
        /// Private lock object so that adding and removing handlers do not interleave.
        /// </summary>
        private readonly object m_eventLock = new object();

        public event EventHandler<ScoreUpEventArgs> ScoreUp
        {
            add
            {
                lock (m_eventLock)
                {
                    m_ScoreUp += value;
                }
            }
            remove
            {
                lock (m_eventLock)
                {
                    m_ScoreUp -= value;
                }
            }
        }
        private EventHandler<ScoreUpEventArgs> m_ScoreUp;

        public ScoreUpControl()
        {
            // Required to initialize variables
            InitializeComponent();
        }

        protected virtual void OnScoreUp(ScoreUpEventArgs e)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a call on null.
            EventHandler<ScoreUpEventArgs> handler = m_ScoreUp;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }

    /// <summary>
    /// Carries the bonus points worked out when the threshold was crossed. The value is fixed at
    /// construction.
    /// </summary>
    public class ScoreUpEventArgs : EventArgs
    {
        private readonly int bonus;

        public int Bonus
        {
            get { return bonus; }
        }

        public ScoreUpEventArgs(int currentBonus)
        {
            bonus = currentBonus;
        }
    }
}
