/// <summary>
/// Callback signature receiving an integer token count and returning nothing.
/// </summary>
public delegate void GameTokensUpdatedDelegate(int numTokens);
