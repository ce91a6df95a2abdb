/*
 * Serializable join-room request body: the bet and an int type.
 */
using System;

[Serializable]
public class joinRoomRequest
{
    public int bet;
    public int type;
}
