namespace Plugins.Scoreoid {
    /// <summary>
    /// Result of a leaderboard lookup. None is another name for NO_ERROR.
    /// </summary>
    public enum Error {
        NO_ERROR = 0,
        None = NO_ERROR,
        CONNECTION = 1
    }
}
