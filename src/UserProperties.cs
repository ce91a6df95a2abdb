/*
 * Serializable per-user properties: the user's own bet and six numbered pot bets.
 */
using System;

[Serializable]
public class UserProperties
{
    public int user_bet;
    public int pot_bet_1;
    public int pot_bet_2;
    public int pot_bet_3;
    public int pot_bet_4;
    public int pot_bet_5;
    public int pot_bet_6;
}
