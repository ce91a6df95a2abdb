/*
 * Serializable cashout record holding an id, a name, a gold amount, a status code and a date
 * string.
 */
using System;

[Serializable]
public class CashoutData
{
    public int id;
    public string name;
    public long gold;
    public int status;
    public string createdDate;
}
