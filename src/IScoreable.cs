namespace Boxball
{
    /// <summary>
    /// A control that shows a score which the page can add points to.
    /// </summary>
    public interface IScoreable
    {
        int Score { get; set; }
    }
}
