/*
 * Serializable request body carrying only the gift code string.
 */
using System;

[Serializable]
public class giftCodeRequest
{
    public string code;
}
