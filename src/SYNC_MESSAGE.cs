/// <summary>
/// How a sync with the leaderboard server went: records taken from it, nothing to take, or no answer.
/// </summary>
public enum SYNC_MESSAGE
{
    SUCCESS_CHANGED,
    SUCCESS_NOTCHANGED,
    FAIL,
}
