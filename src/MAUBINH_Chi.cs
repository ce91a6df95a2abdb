using System;

[Serializable]
public class MAUBINH_Chi
{
}
