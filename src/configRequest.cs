/*
 * Serializable request body carrying only an int type.
 */
using System;

[Serializable]
public class configRequest
{
    public int type;
}
