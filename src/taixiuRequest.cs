/*
 * Serializable bet body: type, chip type, bet and pot.
 */
using System;

[Serializable]
public class taixiuRequest
{
    public int type;
    public int chipType;
    public int bet;
    public int pot;
}
