/*
 * Formats a long with vi-VN digit grouping, dividing by 1000 or 1,000,000 and appending K or M
 * above large thresholds.
 */
using UnityEngine;
using System.Globalization;

public static class LongConverter
{
	public static string ToK(long value)
	{
		// For example 123,456,789 exceeds 99,999,999, so it becomes 123456 and prints as 123.456K;
		// integer division drops the remainder.
		if (value > 99999999999)
			return (value/1000000).ToString("N0", new CultureInfo("vi-VN")) + "M";
		else if (value > 99999999)
			return (value/1000).ToString("N0", new CultureInfo("vi-VN")) + "K";
		else
			return (value).ToString("N0", new CultureInfo("vi-VN"));
	}
}
