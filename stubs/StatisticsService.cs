// Plain stand-in for the game's statistics web service and the client of its service reference
// (Boxball.StatisticsService); the game's server is not rebuilt. Results are kept in memory, each call
// received writes one line to standard output, and the work and its reply come later through the
// dispatcher, as a real reply would.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Boxball.StatisticsService
{
    public class GamesServiceClient
    {
        private readonly Dictionary<string, int> plays = new Dictionary<string, int>();

        private readonly List<(string Game, int Score)> results = new List<(string Game, int Score)>();

        public event EventHandler<GetBestResultsBoundaryCompletedEventArgs> GetBestResultsBoundaryCompleted;

        /// <summary>
        /// Set only by a test, as when the server can't be reached: the error each reply then carries.
        /// </summary>
        public Exception Failure { get; set; }

        public void IncGamePlaysAsync(string game)
        {
            Deployment.Current.Dispatcher.BeginInvoke(delegate
            {
                this.plays[game] = this.plays.GetValueOrDefault(game) + 1;
                Console.WriteLine("service: IncGamePlays({0}), {1} plays", game, this.plays[game]);
            });
        }

        /// <summary>
        /// Answers [0] the lowest stored result and [1] the highest, 0 where none is stored.
        /// </summary>
        public void GetBestResultsBoundaryAsync(string game)
        {
            Deployment.Current.Dispatcher.BeginInvoke(delegate
            {
                List<int> scores = this.results.Where(result => result.Game == game).Select(result => result.Score).DefaultIfEmpty().ToList();
                Console.WriteLine("service: GetBestResultsBoundary({0})", game);
                this.GetBestResultsBoundaryCompleted?.Invoke(this, new GetBestResultsBoundaryCompletedEventArgs(new[] { scores.Min(), scores.Max() }, this.Failure));
            });
        }

        public void SaveResultAsync(int score, string game, string userName, string country)
        {
            Deployment.Current.Dispatcher.BeginInvoke(delegate
            {
                this.results.Add((game, score));
                Console.WriteLine("service: SaveResult({0}, {1}, {2}, {3})", score, game, userName, country);
            });
        }
    }

    /// <summary>
    /// Result throws when the call failed, as a service reference's does; Error tells why.
    /// </summary>
    public class GetBestResultsBoundaryCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly int[] result;

        internal GetBestResultsBoundaryCompletedEventArgs(int[] result, Exception error)
            : base(error, false, null)
        {
            this.result = result;
        }

        public int[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return this.result;
            }
        }
    }
}
