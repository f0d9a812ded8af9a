/// <summary>
/// Integer account-kind codes: -1 for Unknown, 0 to 2 for Email, Facebook and Merged.
/// </summary>
public class AccountType
{
    public const int Unknown = -1;

    public const int Email = 0;
    public const int Facebook = 1;
    public const int Merged = 2;
}
