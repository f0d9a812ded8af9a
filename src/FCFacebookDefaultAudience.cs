/// <summary>
/// Audience levels numbered 0 to 3, from None through OnlyMe and Friends to Everyone.
/// </summary>
public enum FCFacebookDefaultAudience
{
    None = 0,
    OnlyMe = 1,
    Friends = 2,
    Everyone = 3
}
