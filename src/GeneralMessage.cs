/*
 * Serializable payload that carries a single message string.
 */
using System;

[Serializable]
public class GeneralMessage
{
    public string message;
}
