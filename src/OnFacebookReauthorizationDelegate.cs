/// <summary>
/// Callback signature taking success and timedOut booleans plus an error string.
/// </summary>
public delegate void OnFacebookReauthorizationDelegate(bool success, bool timedOut, string error);
