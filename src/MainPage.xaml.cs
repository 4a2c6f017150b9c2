/*
 * Hosts the game on the page behind a main menu. The Play button takes the registered user's name
 * and country, subscribes to this page's GameOver, hides the menu and calls InitGame. The first
 * InitGame builds the Storyboard loop and simulator from MainLayoutRoot's children and hooks ball
 * clicks. Later calls reset the balls instead. Each frame runs the same physics, FPS, level and
 * damage steps as a one-game control, with a level cap of 15 and a level bonus that grows with the
 * level. On game over, the menu returns with the total and all counters and health are reset for
 * the next Play.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Boxball.CodeBase;
using Boxball.StatisticsService;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Mathematics;
using System.Collections.Generic;
using System.Linq;

namespace Boxball
{
    public partial class MainPage : UserControl
    {
        /// <summary>
        /// Restarted from its own Completed handler, so each completion is one frame until the game
        /// ends.
        /// </summary>
        private Storyboard gameLoop;

        private PhysicsSimulator physicsSimulator;

        private List<IPhysicsBody> gameObjects = new List<IPhysicsBody>();

        private List<Ball> gameBalls = new List<Ball>();

        /// <summary>
        /// Rescanned only when null or no longer Active.
        /// </summary>
        private Ball activeBall = null;

        public int LastFPS { get; set; }

        private int _lastTick;

        private int _gameTimeCounter = 1;

        private int _frameCounter;

        /// <summary>
        /// Counts frames 0 to 1000, so each level lasts 1001 frames.
        /// </summary>
        private int _bonusCounter;

        /// <summary>
        /// Stays 0 until the service replies, so a game ending before that sends any positive
        /// score.
        /// </summary>
        private int minBestResult;

        private string userName;

        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        private string country;

        public string Country
        {
            get { return country; }
            set { country = value; }
        }

        public MainPage()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(MainPage_Loaded);
        }

        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            MainMenu.PlayButton.Click += new RoutedEventHandler(PlayButton_Click);
            // Counts one play each time the page loads, before any game starts.
            GameStatisticsHelper.StatisticsClient.IncGamePlaysAsync("dg_Boxball2");
        }

        private void PlayButton_Click(object sender, RoutedEventArgs e)
        {
            this.Name = "Boxball2";
            UserName = RegistrationUser.UserName;
            Country = RegistrationUser.Country;
            // Subscribed on every Play. game_GameOver removes it again, so one game has one
            // handler. Removal works because a new delegate for the same target and method
            // compares equal.
            GameOver += new EventHandler<EventArgs>(game_GameOver);
            MainMenu.Visibility = Visibility.Collapsed;
            MainMenu.TotalScoreTextBlock.Visibility = Visibility.Collapsed;
            this.InitGame();
            GameSound.SoundCheckBox.IsChecked = false;
        }

        private void game_GameOver(object sender, EventArgs e)
        {
            GameOver -= new EventHandler<EventArgs>(game_GameOver);
            MainMenu.Visibility = Visibility.Visible;
            MainMenu.TotalScoreTextBlock.Visibility = Visibility.Visible;
            MainMenu.ShowMainMenuStoryboard.Begin();
            // Reads the score before it is reset below.
            MainMenu.TotalScoreTextBlock.Text = "Amount scored: " + GameScoreControl.Score.ToString();
            GameScoreControl.Score = 0;
            ScoreUpStatus.CurrentScoreProgress = 0f;
            ScoreUpStatus.Score = 0;
            // Level and bonus counters go back to their start values. The next game then starts at
            // level 1 with a full 1001-frame cycle.
            _gameTimeCounter = 1;
            _bonusCounter = 0;
            HealthStatus.CurrentHealthLevel = 1f;
            CurrentLevelTextBlock.Text = string.Format("Level: {0}", _gameTimeCounter.ToString());
            GameSound.SoundCheckBox.IsChecked = true;
        }

        /// <summary>
        /// A null gameLoop marks the first game. The guard keeps handlers from being attached twice
        /// and keeps Resources.Add from meeting the "gameloop" key again, which a
        /// ResourceDictionary rejects.
        /// </summary>
        private void InitGame()
        {
            if (this.gameLoop == null)
            {
                ScoreUpStatus.ScoreUp += new EventHandler<ScoreUpEventArgs>(ScoreUp);
                GameStatisticsHelper.StatisticsClient.GetBestResultsBoundaryCompleted += new EventHandler<GetBestResultsBoundaryCompletedEventArgs>(StatisticsClient_GetBestResultsBoundaryCompleted);
                gameLoop = new Storyboard();
                gameLoop.Completed += new EventHandler(gameLoop_Completed);
                gameLoop.Duration = TimeSpan.FromMilliseconds(15);
                Resources.Add("gameloop", gameLoop);
                this.physicsSimulator = new PhysicsSimulator(new Vector2(0f, 0f));
                this.InitGameEnviroment();
            }
            else
            {
                foreach (var ball in this.gameBalls)
                {
                    // ResetDynamics clears the motion the body kept from the previous game before
                    // the ball is reset.
                    ball.Body.ResetDynamics();
                    ball.SetToDefault();
                }
            }
            // Fetched again for every game, so the save decision uses the latest bounds.
            GameStatisticsHelper.StatisticsClient.GetBestResultsBoundaryAsync("dg_Boxball2");
            // Full health is set before the loop starts so the first frame cannot end the game.
            HealthStatus.CurrentHealthLevel = 1f;
            Visibility = Visibility.Visible;
            gameLoop.Begin();
        }

        void StatisticsClient_GetBestResultsBoundaryCompleted(object sender, GetBestResultsBoundaryCompletedEventArgs e)
        {
            // A failed call has no Result: the best results stay as they were.
            if (e.Error == null)
            {
                GameScoreControl.BestResult = e.Result[1];
                minBestResult = e.Result[0];
            }
        }

        private void ScoreUp(object sender, ScoreUpEventArgs e)
        {
            GameScoreControl.Score += e.Bonus;
        }

        private void InitGameEnviroment()
        {
            foreach (UIElement element in this.MainLayoutRoot.Children)
            {
                IPhysicsBody physicalElement = element as IPhysicsBody;
                if (physicalElement != null)
                {
                    var ballElement = physicalElement as Ball;
                    if (ballElement != null)
                    {
                        ballElement.SetToDefault();
                        // Attached only on the first InitGame, so each ball has one click handler.
                        ballElement.MouseLeftButtonDown += new MouseButtonEventHandler(Ball_MouseLeftButtonDown);
                        gameBalls.Add(ballElement);
                    }
                    gameObjects.Add(physicalElement);
                    this.physicsSimulator.Add(physicalElement.Body);
                    this.physicsSimulator.Add(physicalElement.BodyGeometry);
                    physicalElement.Update();
                }
            }
        }

        /// <summary>
        /// A click on a ball that shows its star takes the bonus: the points for a click go to every
        /// score on the page.
        /// </summary>
        private void Ball_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Ball ball = (Ball)sender;
            if (ball.Bonus)
            {
                ball.Bonus = false;
                // OfType looks only at direct children of MainLayoutRoot.
                foreach (IScoreable scoreable in this.MainLayoutRoot.Children.OfType<IScoreable>())
                {
                    scoreable.Score += FPSControl.PointsForClick;
                }
            }
        }

        private void gameLoop_Completed(object sender, EventArgs e)
        {
            this.physicsSimulator.Update(0.01f);
            foreach (IPhysicsBody physicalElement in gameObjects)
            {
                physicalElement.Update();
            }

            _frameCounter++;
            // Frames counted within a window of more than one second become LastFPS.
            if (Environment.TickCount - _lastTick > 1000)//если тикач пошёл дальше чем на 1000 милисекунд играемих подсчитываем количество игровых кадров
            {
                LastFPS = _frameCounter;
                _frameCounter = 0;
                _lastTick = Environment.TickCount;
            }
            #region Бонус за каждые 1000 кадров
            //бонус каждые 1000 кадров
            if (_bonusCounter < 1000)
            {
                _bonusCounter++;
            }
            else
            {
                _bonusCounter = 0;
                _gameTimeCounter++;
                CurrentLevelTextBlock.Text = string.Format("Level: {0}", _gameTimeCounter.ToString());
                // Level 15 comes after 14 raises, that is 14 × 1001 = 14014 frames. Health 0 ends
                // the game later in this frame.
                if (_gameTimeCounter == 15)
                    HealthStatus.CurrentHealthLevel = 0f;
                this.NewLevelStoryboard.Begin();
                // At 60 frames per second on level 3 this adds (60 + 6) × 10 = 660 points.
                GameScoreControl.Score += (LastFPS + _gameTimeCounter*2) * 10;
                this.SetBonus();
            }
            #endregion
            FPSControl.Fps = LastFPS;
            if (activeBall == null || activeBall.Role != ballRole.Active)
            {
                activeBall = GetActiveBall();
            }
            foreach (Ball ball in gameBalls)
            {
                // Every ball is tested, the active one included, but only Enemy balls cost 0.2.
                // The loss repeats per frame of overlap and per touching enemy.
                if (activeBall.BodyGeometry.Collide(ball.BodyGeometry) && ball.Role == ballRole.Enemy)
                {
                    HealthStatus.CurrentHealthLevel -= 0.2f;
                }
            }
            if (HealthStatus.CurrentHealthLevel < 0.2f)
            {
                // Returning without Begin leaves the loop stopped until InitGame starts it again.
                this.gameLoop.Stop();
                if (GameScoreControl.Score > minBestResult)
                {
                    GameStatisticsHelper.StatisticsClient.SaveResultAsync(GameScoreControl.Score, "dg_Boxball2", UserName, Country);
                }

                // Вызвать событие завершения игры
                this.OnGameOver(EventArgs.Empty);
                return;
            }
            this.gameLoop.Begin();
        }

        /// <summary>
        /// Scans MainLayoutRoot children in order and stops at the first Ball whose Role is Active.
        /// </summary>
        private Ball GetActiveBall()
        {
            Ball activeBall = null;
            foreach (UIElement element in this.MainLayoutRoot.Children)
            {
                activeBall = element as Ball;
                if (activeBall != null && activeBall.Role == ballRole.Active)
                {
                    break;
                }
            }
            return activeBall;
        }

        #region Бонус
        private void SetBonus()//вспомогательный метод определения дружеских модулей и назначения случайного дружеского бонусного модуля
        {
            List<Ball> _balls = gameBalls.Where(ball => ball.Role == ballRole.Friend).ToList();
            Random r = new Random();
            // Next(0, 4) gives 0 to 3, so at least four Friend balls must exist.
            int index = r.Next(0, 4);
            _balls[index].Bonus = true;
        }
        #endregion

        // Игра закончена
        private EventHandler<EventArgs> m_GameOver;

        /// <summary>
        /// The accessors lock on m_eventLock so concurrent subscribe and unsubscribe calls cannot
        /// lose a handler.
        /// </summary>
        public event EventHandler<EventArgs> GameOver
        {
            add
            {
                lock (m_eventLock)
                {
                    m_GameOver += value;
                }
            }
            remove
            {
                lock (m_eventLock)
                {
                    m_GameOver -= value;
                }
            }
        }

        private readonly object m_eventLock = new object();

        protected virtual void OnGameOver(EventArgs e)
        {
            // The local copy keeps a handler removed after the check from causing a null
            // invocation.
            EventHandler<EventArgs> eh = m_GameOver;
            if (eh != null)
            {
                eh(this, e);
            }
        }

    }
}
