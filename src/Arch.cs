/*
 * Serializable data holding a type code and an actual value.
 */
using System;

[Serializable]
public class Arch
{
    public int type;
    public int actual;
}
