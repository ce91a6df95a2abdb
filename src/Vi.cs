/*
 * Serializable holder of two face values, a list of faces and a point.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Vi
{
    public int largFace;
    public int smallFace;
    public List<int> faces;
    public int point;
}
