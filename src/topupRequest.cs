/*
 * Serializable top-up body carrying pin, serial and provider strings.
 */
using System;

[Serializable]
public class topupRequest
{
    public string pin;
    public string serial;
    public string provider;
}
