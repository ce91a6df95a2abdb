/*
 * Serializable pot state made of one main pot plus lists of faces and pots.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CasinoVi
{
    public int mainPot;
    public List<int> faces;
    public List<int> pots;
}
