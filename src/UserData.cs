/*
 * Serializable record of one user: account fields, both balances as long, in-room fields such as
 * seat order, readiness and remaining cards, and per-user bet properties.
 */
using System;

[Serializable]
public class UserData
{
    public int id;
    public string userName;
    public string password;
    public string displayName;
    public string avatar;
    public string faceBookId;
    public long gold;
    public long koin;
    public int gender;
    public string mobile;
    public int passport;
    public int allLevel;
    public bool online;
    public bool owner;
    public bool isPlayer;
    public bool isReady;
    public int seatOrder;
    public int remainCardCount;
    public UserProperties properties;
}
