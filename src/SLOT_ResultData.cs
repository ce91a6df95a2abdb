using System;

[Serializable]
public class SLOT_ResultData
{
}
