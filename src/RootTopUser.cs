/*
 * Serializable ranking: a list of TopUser entries plus a separate TopUser in myPosition.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RootTopUser
{
    public List<TopUser> topUsers;
    public TopUser myPosition;
}
