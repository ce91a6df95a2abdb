/*
 * Serializable request body carrying only a zone id.
 */
using System;

[Serializable]
public class getTopRequest
{
    public int zone_id;
}
