/*
 * Serializable wrapper holding one DailyLogin object in the field data.
 */
using System;

[Serializable]
public class PromotionConfig
{
    public DailyLogin data;
}
