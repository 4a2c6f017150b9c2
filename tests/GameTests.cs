/*
 * Each test starts a fresh App through PluginHost and drives it only by clicks, typing and moves
 * of the plug-in clock, which Wait advances without real time passing. The constructor puts in a
 * new GamesServiceClient and sends Console output to a StringWriter, so the service's logged calls
 * can be asserted as text. Play waits out the menu fade and clicks PlayButton, and EndWith forces
 * the game over on the next frame. The static client, the redirected Console and the dispatcher
 * are process-wide, which is why the assembly attribute turns off parallel test runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Boxball;
using Boxball.StatisticsService;
using FarseerGames.FarseerPhysics.Mathematics;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the App as its host page does and drives it as a user would; the plug-in's
/// clock moves without waiting.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Collects every line written to standard output, including the service's "service: ..." call
    /// lines, which the tests search by substring.
    /// </summary>
    private readonly StringWriter output = new StringWriter();

    private readonly App app;

    private readonly MainPage page;

    public GameTests()
    {
        // A new client per test keeps stored plays and results from leaking between tests, and it
        // must be set before Start so that the launch's IncGamePlays call reaches it.
        GameStatisticsHelper.StatisticsClient = new GamesServiceClient();
        // Redirected before Start so the IncGamePlays line written at launch is captured.
        Console.SetOut(this.output);
        this.app = (App)PluginHost.Start(() => new App());
        this.page = (MainPage)this.app.RootVisual;
    }

    /// <summary>
    /// The game counts as running while the main menu is collapsed.
    /// </summary>
    private bool Running
    {
        get { return this.page.MainMenu.Visibility == Visibility.Collapsed; }
    }

    [Fact]
    public void Launch_CountsAPlayAndShowsPlayOnceTheMenuHasFadedIn()
    {
        Assert.IsType<MainPage>(this.app.RootVisual);
        Assert.Contains("IncGamePlays(dg_Boxball2)", this.output.ToString());
        Assert.Contains(PluginHost.Visible(), element => element is RegistrationUserControl);
        // PlayButton ignores the click until the menu has faded in, and then accepts it after 1000
        // ms of plug-in time.
        Assert.False(PluginHost.Click("PlayButton"));
        Wait(1000);
        Assert.True(PluginHost.Click("PlayButton"));
        Assert.True(this.Running);
    }

    [Fact]
    public void Registration_SendsTheTypedNameAndCountryWithTheSavedResult()
    {
        Assert.True(PluginHost.Type("UserNameTextBox", "Ann"));
        Assert.True(PluginHost.Type("CountryTextBox", "Norway"));
        this.Play();
        this.EndWith(500);
        Assert.Contains("SaveResult(500, dg_Boxball2, Ann, Norway)", this.output.ToString());
    }

    [Fact]
    public void Play_MovesTheBallsWithinTheWallsUntilTheGameEndsWithItsScore()
    {
        this.Play();
        Ball[] balls = this.page.MainLayoutRoot.Children.OfType<Ball>().ToArray();
        // Start positions are kept to check later that the balls moved and that a new game puts
        // them back.
        Vector2[] starts = balls.Select(ball => ball.Body.Position).ToArray();

        // A ball goes into a wall for the frame it bounces in, but never through it.
        for (int i = 0; i < 100; i++)
        {
            Wait(50);
            // Canvas.Left stays in 0..750 and Canvas.Top in 0..550, so a ball may press into a
            // wall but is never found beyond it.
            Assert.All(balls, ball => Assert.InRange((double)ball.GetValue(Canvas.LeftProperty), 0, 750));
            Assert.All(balls, ball => Assert.InRange((double)ball.GetValue(Canvas.TopProperty), 0, 550));
        }

        Assert.All(balls.Zip(starts), pair => Assert.NotEqual(pair.Second, pair.First.Body.Position));
        Assert.StartsWith("FPS: ", this.page.FPSControl.FPSTextBlock.Text);
        // Waits up to 3000 × 100 ms of plug-in time and stops as soon as the game ends by itself.
        for (int i = 0; i < 3000 && this.Running; i++)
        {
            Wait(100);
        }

        Assert.False(this.Running);
        Assert.Matches(@"^Amount scored: [1-9]\d*$", this.page.MainMenu.TotalScoreTextBlock.Text);
        Assert.Equal("Total score: 0", this.page.GameScoreControl.TotalScoreTextBlock.Text);
        Assert.Equal(1f, this.page.HealthStatus.CurrentHealthLevel);
        this.Play();
        Assert.True(this.Running);
        Assert.Equal(starts, balls.Select(ball => ball.Body.Position));
    }

    [Fact]
    public void Health_FallsBy02EachFrameTheActiveBallTouchesAnEnemyAndNoneForAFriend()
    {
        this.Play();
        Ball active = this.Balls(ballRole.Active)[0];
        this.Balls(ballRole.Friend)[0].Body.Position = active.Body.Position;
        // 15 ms of plug-in time is one frame, so the friend overlaps the active ball for one frame
        // and health stays at 1.
        Wait(15);
        Assert.Equal(1f, this.page.HealthStatus.CurrentHealthLevel);
        this.Balls(ballRole.Enemy)[0].Body.Position = active.Body.Position;
        Wait(15);
        // One frame on an enemy takes 1 to 0.8, and the next takes it to 0.6.
        Assert.Equal(0.8, this.page.HealthStatus.CurrentHealthLevel, 0.0001);
        Wait(15);
        Assert.Equal(0.6, this.page.HealthStatus.CurrentHealthLevel, 0.0001);
    }

    [Fact]
    public void Levels_RiseEvery1000FramesWithABonusAndAStarAndTheGameEndsAtLevel15()
    {
        // The frames of one game's level are not carried into the next.
        this.Play();
        // 500 frames of a first game, 7500 ms, which must not count toward the level of the next
        // game.
        Wait(500 * 15);
        this.EndWith(0);
        this.Play();
        foreach (Ball enemy in this.Balls(ballRole.Enemy))
        {
            // With no enemies health never falls, so only the level limit can end this game.
            enemy.Role = ballRole.Friend;
        }

        Wait(1001 * 15);
        Assert.Equal("Level: 2", this.page.CurrentLevelTextBlock.Text);
        Assert.True(this.page.GameScoreControl.Score > 0);
        Assert.Single(this.Balls(ballRole.Friend), ball => ball.Bonus);
        // Together with the 1001 frames before, this totals 14 × 1001 frames minus two frames, so
        // the game is still running; the last 30 ms ends it at level 15 and the level shows 1
        // again.
        Wait((13 * 1001 * 15) - 30);
        Assert.True(this.Running);
        Wait(30);
        Assert.False(this.Running);
        Assert.Equal("Level: 1", this.page.CurrentLevelTextBlock.Text);
    }

    [Fact]
    public void Switch_AClickOnAFriendMakesItActiveAndOnAnyOtherBallChangesNoRole()
    {
        this.Play();
        Ball active = this.Balls(ballRole.Active)[0];
        Ball friend = this.Balls(ballRole.Friend)[0];
        Ball enemy = this.Balls(ballRole.Enemy)[0];
        Assert.True(PluginHost.Click(enemy.Name));
        Assert.True(PluginHost.Click(active.Name));
        Assert.Equal(ballRole.Enemy, enemy.Role);
        Assert.Equal(ballRole.Active, active.Role);
        Assert.True(PluginHost.Click(friend.Name));
        Assert.Equal(ballRole.Active, friend.Role);
        Assert.Equal(ballRole.Friend, active.Role);
        Assert.Single(this.Balls(ballRole.Active));
    }

    [Fact]
    public void Push_AClickPushesTheBall()
    {
        this.Play();
        Ball enemy = this.Balls(ballRole.Enemy)[0];
        Wait(15);
        // Step measures how far the ball moves in one frame, so the change the click makes can be
        // compared against the frame before it.
        Vector2 before = Step(enemy);
        Assert.True(PluginHost.Click(enemy.Name));
        Vector2 after = Step(enemy);

        // (30000, -30000) on 5 units of mass adds (6000, -6000) a second, 0.6 a frame of 0.01 s.
        Assert.Equal(before.X + 0.6, after.X, 0.01);
        Assert.Equal(before.Y - 0.6, after.Y, 0.01);
    }

    [Fact]
    public void Bonus_AClickOnABallWithItsStarAddsThePointsForAClickToEveryScore()
    {
        this.Play();
        Wait(15);
        // Setting LastFPS and then running a frame lets the FPS control work out the points for a
        // click, here 60.
        this.page.LastFPS = 60;
        Wait(15);
        int points = this.page.FPSControl.PointsForClick;
        Assert.Equal(60, points);
        Ball[] friends = this.Balls(ballRole.Friend);
        friends[0].Bonus = true;
        // A friend with no star earns nothing when clicked.
        Assert.True(PluginHost.Click(friends[1].Name));
        Assert.Equal(0, this.page.GameScoreControl.Score);
        Assert.True(PluginHost.Click(friends[0].Name));
        Assert.False(friends[0].Bonus);
        Assert.Equal(points, this.page.GameScoreControl.Score);
        Assert.Equal("6%", this.page.ScoreUpStatus.ScoreProgressTextBlock.Text);

        // A full bar raises ScoreUp, whose bonus the page adds to the total.
        this.page.ScoreUpStatus.Score = 990;
        friends[2].Bonus = true;
        Assert.True(PluginHost.Click(friends[2].Name));
        Assert.Equal(points + (1050 / 5) + points, this.page.GameScoreControl.Score);
        Assert.Equal(0f, this.page.ScoreUpStatus.CurrentScoreProgress);

        // Below 30 FPS a click earns nothing.
        this.page.LastFPS = 20;
        Wait(15);
        friends[3].Bonus = true;
        int total = this.page.GameScoreControl.Score;
        Assert.True(PluginHost.Click(friends[3].Name));
        Assert.Equal(total, this.page.GameScoreControl.Score);

        // The next game fills the bar from 0 again.
        this.EndWith(0);
        this.Play();
        this.page.LastFPS = 60;
        Wait(15);
        friends[0].Bonus = true;
        Assert.True(PluginHost.Click(friends[0].Name));
        Assert.Equal("6%", this.page.ScoreUpStatus.ScoreProgressTextBlock.Text);
    }

    [Fact]
    public void BestResult_ShowsTheHighestStoredAndTheGameSavesOnlyAboveTheLowest()
    {
        // These saves are queued on the dispatcher ahead of the boundary request made when play
        // starts, so that request sees the results 300 and 900 as lowest and highest.
        GameStatisticsHelper.StatisticsClient.SaveResultAsync(300, "dg_Boxball2", "A", "B");
        GameStatisticsHelper.StatisticsClient.SaveResultAsync(900, "dg_Boxball2", "C", "D");
        this.Play();
        Assert.Equal("The best result: 900", this.page.GameScoreControl.BestResutTextBlock.Text);
        // 200 is below the lowest stored result of 300, so nothing is saved, while 500 is above it
        // and is saved.
        this.EndWith(200);
        Assert.DoesNotContain("SaveResult(200", this.output.ToString());
        this.Play();
        this.EndWith(500);
        Assert.Contains("SaveResult(500", this.output.ToString());

        // A failed call leaves the best result as it was, with no error.
        var script = new StringWriter();
        Console.SetError(script);
        // With Failure set, Result throws on the boundary reply, and the empty error writer shows
        // the page script got no error report.
        GameStatisticsHelper.StatisticsClient.Failure = new TimeoutException();
        this.Play();
        Assert.Equal("The best result: 900", this.page.GameScoreControl.BestResutTextBlock.Text);
        Wait(15);
        Assert.Equal("", script.ToString());
    }

    [Fact]
    public void Sound_TheMusicPlaysAndSoundOffMutesIt()
    {
        MediaElement music = this.page.GameSound.MainMedia;
        Assert.Equal(MediaElementState.Playing, music.CurrentState);
        // The clicks go muted, unmuted, then muted again; starting a game plays the music anyway,
        // and ending it mutes it once more.
        Assert.True(PluginHost.Click("SoundCheckBox"));
        Assert.True(music.IsMuted);
        Assert.True(PluginHost.Click("SoundCheckBox"));
        Assert.False(music.IsMuted);
        Assert.True(PluginHost.Click("SoundCheckBox"));
        this.Play();
        Assert.False(music.IsMuted);
        this.EndWith(0);
        Assert.True(music.IsMuted);
    }

    [Fact]
    public void ErrorReport_HandsAnUnhandledExceptionToThePageScript()
    {
        var script = new StringWriter();
        Console.SetError(script);
        // Thrown inside dispatcher work, and Wait(0) runs the queued work without moving the
        // clock.
        Deployment.Current.Dispatcher.BeginInvoke(() => throw new InvalidOperationException("boom"));
        Wait(0);
        Assert.Contains("throw new Error(\"Unhandled Error in Silverlight Application boom", script.ToString());
    }

    private static void Wait(int milliseconds)
    {
        // Runs the plug-in's timers and dispatcher for the given span of its own clock.
        PluginHost.Run(TimeSpan.FromMilliseconds(milliseconds));
    }

    private static Vector2 Step(Ball ball)
    {
        Vector2 start = ball.Body.Position;
        Wait(15);
        return ball.Body.Position - start;
    }

    private Ball[] Balls(ballRole role)
    {
        return this.page.MainLayoutRoot.Children.OfType<Ball>().Where(ball => ball.Role == role).ToArray();
    }

    private void Play()
    {
        // 1000 ms covers the menu's fade-in, before which PlayButton ignores clicks.
        Wait(1000);
        Assert.True(PluginHost.Click("PlayButton"));
    }

    /// <summary>
    /// Ends the game in the next frame with the given score, as a last contact would.
    /// </summary>
    private void EndWith(int score)
    {
        this.page.GameScoreControl.Score = score;
        // Zero health ends the game on the next frame, and the score set above is the one the game
        // ends with.
        this.page.HealthStatus.CurrentHealthLevel = 0f;
        Wait(15);
        Assert.False(this.Running);
    }
}
