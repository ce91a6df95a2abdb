using System;

/// <summary>
/// The HTTP API's addresses, all under one base address (this machine, port 8080, unless the
/// GAME_HTTP_URL setting says otherwise).
/// </summary>
public static class HttpURL
{
    public static string host = Environment.GetEnvironmentVariable("GAME_HTTP_URL") ?? "http://127.0.0.1:8080/";

    public static string API_INITIALIZE { get { return host + "api/initialize"; } }

    public static string VERSION_CONFIGURE { get { return host + "api/version_configure"; } }

    public static string REGISTER { get { return host + "api/register"; } }

    public static string FORGOT_PASSWORD { get { return host + "api/forgot_password"; } }

    public static string DEALER_CONFIG { get { return host + "api/dealer_config"; } }
}
