/// <summary>
/// Callback signature taking two booleans, success and timedOut, and no status code.
/// </summary>
public delegate void OnFacebookLoginDelegate(bool success, bool timedOut);
