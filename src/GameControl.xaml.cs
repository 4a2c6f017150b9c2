/*
 * Runs one game inside this control. On load, every child of LayoutRoot that implements
 * IPhysicsBody is added to a Farseer simulator with zero gravity. A 15 ms Storyboard is then
 * restarted from its own Completed handler, so each completion is one frame. A frame steps the
 * simulation and copies body positions back to the elements. It also measures frames per second,
 * raises the level every 1001 frames and drains health while the active ball touches enemy balls.
 * Below 0.2 health the loop stops, the score is saved if it beats the fetched lower bound, and
 * GameOver is raised.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Mathematics;
using System.Collections.Generic;
using Boxball.StatisticsService;
using System.Linq;
using Boxball.CodeBase;

namespace Boxball
{
    public partial class GameControl
    {
        /// <summary>
        /// Holds no animations and serves only as a timer. It runs one frame per Completed event
        /// and is restarted by the handler until the game ends.
        /// </summary>
        private Storyboard gameLoop;

        private PhysicsSimulator physicsSimulator;

        /// <summary>
        /// Each element here gets its Update call after every simulator step.
        /// </summary>
        private List<IPhysicsBody> gameObjects = new List<IPhysicsBody>();

        /// <summary>
        /// The Ball subset of gameObjects, scanned for enemy contact and for bonus picks.
        /// </summary>
        private List<Ball> gameBalls = new List<Ball>();

        /// <summary>
        /// Cached so the children are rescanned only when it is null or its Role is no longer
        /// Active.
        /// </summary>
        private Ball activeBall = null;

        public int LastFPS { get; set; }

        /// <summary>
        /// Because it starts at 0, the first window closes as soon as TickCount exceeds 1000, so
        /// the first LastFPS may cover less than a second.
        /// </summary>
        private int _lastTick;

        private int _gameTimeCounter = 1;

        private int _frameCounter;

        /// <summary>
        /// Counts frames from 0 up to 1000, so the level rises on the 1001st frame of each cycle.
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

        public GameControl()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(GameControl_Loaded);
        }

        /// <summary>
        /// The simulator must exist before InitGameEnviroment adds bodies. The Completed handler is
        /// attached before the async call so the reply is caught. Begin comes last and starts the
        /// frames.
        /// </summary>
        private void GameControl_Loaded(object sender, RoutedEventArgs e)
        {
            ScoreUpStatus.ScoreUp += new EventHandler<ScoreUpEventArgs>(ScoreUp);
            gameLoop = new Storyboard();
            gameLoop.Completed += new EventHandler(gameLoop_Completed);
            // Sets the real interval between frames, while the simulation always advances by a
            // fixed 0.01 per frame whatever time actually passed.
            gameLoop.Duration = TimeSpan.FromMilliseconds(15);
            Resources.Add("gameloop", gameLoop);
            this.physicsSimulator = new PhysicsSimulator(new Vector2(0f, 0f));
            this.InitGameEnviroment();
            GameStatisticsHelper.StatisticsClient.GetBestResultsBoundaryCompleted += new EventHandler<GetBestResultsBoundaryCompletedEventArgs>(StatisticsClient_GetBestResultsBoundaryCompleted);
            GameStatisticsHelper.StatisticsClient.GetBestResultsBoundaryAsync("dg_Boxball2");
            Visibility = Visibility.Visible;
            gameLoop.Begin();
        }

        void StatisticsClient_GetBestResultsBoundaryCompleted(object sender, GetBestResultsBoundaryCompletedEventArgs e)
        {
            // Result is read as [0] = lowest stored best score and [1] = highest, shown as the
            // best result. A failed call has no Result: the best results stay as they were.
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

        /// <summary>
        /// Only direct children of LayoutRoot are scanned. The Update call places each element at
        /// its body's position before the first frame.
        /// </summary>
        private void InitGameEnviroment()
        {
            foreach (UIElement element in this.LayoutRoot.Children)
            {
                IPhysicsBody physicalElement = element as IPhysicsBody;
                if (physicalElement != null)
                {
                    var ballElement = physicalElement as Ball;
                    if (ballElement != null)
                    {
                        gameBalls.Add(ballElement);
                    }
                    gameObjects.Add(physicalElement);
                    this.physicsSimulator.Add(physicalElement.Body);
                    this.physicsSimulator.Add(physicalElement.BodyGeometry);
                    physicalElement.Update();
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
                CurrentLevelTextBlock.Text = "Level: " + _gameTimeCounter.ToString();
                // Level 13 is reached after 12 raises, that is 12 × 1001 = 12012 frames. Health is
                // forced to 0, which is below 0.2, so the check later in this frame ends the game.
                if (_gameTimeCounter == 13)
                    HealthStatus.CurrentHealthLevel = 0f;
                this.NewLevelStoryboard.Begin();
                // At 60 frames per second this adds 600 points.
                GameScoreControl.Score += LastFPS * 10;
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
                // The active ball is tested against every ball, itself included, but only Enemy
                // balls cost health. The loss repeats each frame the geometries overlap and for
                // each touching enemy.
                if (activeBall.BodyGeometry.Collide(ball.BodyGeometry) && ball.Role == ballRole.Enemy)
                {
                    HealthStatus.CurrentHealthLevel -= 0.2f;
                    GameSound.MainMedia.Volume -= 0.1;
                }
            }
            if (HealthStatus.CurrentHealthLevel < 0.2f)
            {
                // The return below skips Begin, so the loop stays stopped after the game ends.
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
        /// Scans LayoutRoot children in order and stops at the first Ball whose Role is Active.
        /// </summary>
        private Ball GetActiveBall()
        {
            Ball activeBall = null;
            foreach (UIElement element in this.LayoutRoot.Children)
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
            // Next(0, 4) gives 0 to 3, so at least four Friend balls must exist or the index is
            // out of range.
            int index = r.Next(0, 4);
            _balls[index].Bonus = true;
        }
        #endregion

        // Игра закончена
        private EventHandler<EventArgs> m_GameOver;

        /// <summary>
        /// Both accessors lock on m_eventLock so concurrent add and remove calls cannot lose a
        /// handler.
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
            // Copying to a local means a handler removed after the null check cannot turn the call
            // into a null invocation.
            EventHandler<EventArgs> eh = m_GameOver;
            if (eh != null)
            {
                eh(this, e);
            }
        }

    }
}
