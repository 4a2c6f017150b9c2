/*
 * Keeps one statistics service client in a static property, so every caller shares it and its
 * completion events.
 */
using Boxball.StatisticsService;

namespace Boxball
{
    public class GameStatisticsHelper
    {
        static GamesServiceClient statisticsClient = new GamesServiceClient();
        public static GamesServiceClient StatisticsClient
        {
            get { return statisticsClient; }
            set { statisticsClient = value; }
        }
    }
}
