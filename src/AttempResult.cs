/// <summary>
/// Outcome of an attempt: started, won or failed.
/// </summary>
public enum AttempResult
{
    Start,
    Win,
    Fail
}
