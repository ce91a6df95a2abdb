/*
 * Serializable wrapper around a list of ValueTopup entries named value.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RootTopup
{
    public List<ValueTopup> value;
}
