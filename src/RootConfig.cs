/*
 * Serializable config envelope: an integer type tag and its DataConfig payload.
 */
using System;

[Serializable]
public class RootConfig
{
    public int type;
    public DataConfig data;
}
