namespace Boxball
{
    /// <summary>
    /// An element that can go back to the state it started a game in.
    /// </summary>
    public interface IDefaultState
    {
        void SetToDefault();
    }
}
