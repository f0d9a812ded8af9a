/// <summary>
/// Round start payload: letters as "required|bonus" plus the round's categories.
/// </summary>
public class WKRoundStartAction {
    public string letters;
    public string[] categories;
}
