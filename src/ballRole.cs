namespace Boxball
{
    /// <summary>
    /// The player steers the Active ball, which loses health touching an Enemy; a Friend can be
    /// made Active and can carry the bonus star.
    /// </summary>
    public enum ballRole
    {
        Active,
        Enemy,
        Friend
    }
}
