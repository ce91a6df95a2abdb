/*
 * Serializable body with one int id; the cash-out popup sends a reward's id in it.
 */
using System;

[Serializable]
public class idRequest
{
    public int id;
}
