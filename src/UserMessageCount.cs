/*
 * Serializable holder of four counts: countMsg, countAchi, countTask and countCons.
 */
using System;

[Serializable]
public class UserMessageCount
{
    public int countMsg;
    public int countAchi;
    public int countTask;
    public int countCons;
}
