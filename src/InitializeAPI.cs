/// <summary>
/// The client's credentials for the HTTP API's token.
/// </summary>
public static class InitializeAPI
{
    public static string api_key = "elrovio-client";

    public static string api_secret = "f3b1c29e7d5a4c08";
}
