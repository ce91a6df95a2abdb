/*
 * Serializable money update carrying a type, chip type, change and total.
 */
using System;

[Serializable]
public class UpdatedMoneyData
{
    public int type;
    public int chipType;
    public long change;
    public long total;
}
