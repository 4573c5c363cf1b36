/// <summary>
/// Internal set of three swipe view states with explicit integer values.
/// </summary>
internal enum SwipeViewState
{
    Gone = 0,
    Open = 1,
    Closed = 2
}
