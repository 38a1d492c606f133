/*
 * Parses text that starts with a number, or a "min-max" range, into doubles. StartingNumberLength
 * finds the longest prefix that double.TryParse accepts. TryParseRange uses that length to find
 * where the first number ends before splitting on '-'. TryParse tries a range first and falls back
 * to a single number used as both bounds.
 */
using System;

namespace LanveTec.ENController.UI
{
	/// <summary>
	/// Parses single numbers and numeric ranges of the form "min-max" from text.
	/// </summary>
	internal static class RangeConvert
	{
		/// <summary>
		/// Tries prefixes from longest to shortest, so "12.5kg" returns 4. A result of 0 means no
		/// prefix parses. Parsing follows the current culture.
		/// </summary>
		private static int StartingNumberLength(string text)
		{
			for (int length = text.Length; length > 0; length--)
			{
				double value;
				if (double.TryParse(text.Substring(0, length), out value))
					return length;
			}
			return 0;
		}

		public static bool TryParseStartingNumber(string text, out double numericValue)
		{
			int length = StartingNumberLength(text);
			if (length == 0)
			{
				numericValue = 0d;
				return false;
			}
			string numberText = text.Substring(0, length).Trim();
			numericValue = double.Parse(numberText);
			return true;
		}

		public static bool TryParseRange(string text, out double minValue, out double maxValue)
		{
			minValue = 0d;
			maxValue = 0d;
			// The shortest possible range has three characters, such as "1-2".
			if (text.Length < 3)
				return false;

			int length = StartingNumberLength(text);
			char[] separators = new char[] { '-' };
			string[] parts;

			if (length > 0)
			{
				if (text.Substring(0, length).Trim().EndsWith("-"))
				{
					length = text.Substring(0, length).Trim().Length - 1;
					parts = text.Substring(length).Split(separators, 2);
					parts[0] = text.Substring(0, length);
				}
				else
				{
					// Only the text after the first number is split, so that number's leading
					// minus is not taken as the separator. The prefix is then rejoined to part 0:
					// "-5-10" gives -5 and 10, and "5kg-10kg" gives 5 and 10.
					parts = text.Substring(length).Split(separators, 2);
					parts[0] = text.Substring(0, length) + parts[0];
				}
			}
			else
				parts = text.Substring(length).Split(separators, 2);

			// With no '-' after the first number, the text is not a range.
			if (parts.GetUpperBound(0) == 0)
				return false;

			// The maximum is read first; each part may carry trailing text, because only its
			// starting number is parsed.
			return TryParseStartingNumber(parts[1].Trim(), out maxValue) && TryParseStartingNumber(parts[0].Trim(), out minValue);
		}

		public static bool TryParse(string text, out double minValue, out double maxValue)
		{
			double min, max;
			if (TryParseRange(text, out min, out max))
			{
				minValue = min;
				maxValue = max;
				return true;
			}
			if (TryParseStartingNumber(text, out min))
			{
				// A single number sets both bounds, so "7" gives 7 to 7.
				minValue = min;
				maxValue = min;
				return true;
			}
			minValue = 0d;
			maxValue = 0d;
			return false;
		}
	}
}
