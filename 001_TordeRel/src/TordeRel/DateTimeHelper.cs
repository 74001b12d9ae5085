/*
 * Formats a time as a fixed 24-character UTC timestamp by placing each field's digits straight
 * into a char array.
 */
using System;

namespace TordeRel
{
	public static class DateTimeHelper
	{
		// "yyyy-MM-ddTHH:mm:ss.fffZ" in UTC, written digit by digit.
		public static string ToSortableUtcStringFast(DateTime time)
		{
			time = time.ToUniversalTime();
			var chars = new char[24];
			Write(chars, 0, time.Year, 4);
			chars[4] = '-';
			Write(chars, 5, time.Month, 2);
			chars[7] = '-';
			Write(chars, 8, time.Day, 2);
			chars[10] = 'T';
			Write(chars, 11, time.Hour, 2);
			chars[13] = ':';
			Write(chars, 14, time.Minute, 2);
			chars[16] = ':';
			Write(chars, 17, time.Second, 2);
			chars[19] = '.';
			Write(chars, 20, time.Millisecond, 3);
			chars[23] = 'Z';
			return new string(chars);
		}

		/// <summary>
		/// Fills the field right to left with zero padding, so month 7 with two digits gives "07".
		/// </summary>
		private static void Write(char[] chars, int start, int value, int digits)
		{
			for (int i = start + digits - 1; i >= start; i--)
			{
				chars[i] = (char)('0' + value % 10);
				value /= 10;
			}
		}
	}
}
