/*
 * Converts XML attribute text to booleans and reads range bounds from the "first" and "last"
 * attributes.
 */
using System;
using System.Xml;
using LanveTec.ENController.Utilities;

namespace LanveTec.ENController.Utilities
{
	class XmlUtils
	{
		/// <summary>
		/// Case-insensitive: "true"/"yes" give true, "false"/"no" and the empty string give false,
		/// any integer gives true unless zero ("-1" is true), and anything else such as "maybe"
		/// throws ArgumentException.
		/// </summary>
		public static bool XmlBoolean(string s)
		{
			if (s.ToLower() == "true" || s.ToLower() == "yes")
			{
				return true;
			}
			if (s.ToLower() == "false" || s.ToLower() == "no" || s.Length == 0)
			{
				return false;
			}
			int i;
			if (int.TryParse(s, out i))
			{
				return i != 0;
			}
			throw new ArgumentException(string.Format("the string \"{0}\" is not a recognized boolean", s));
		}

		public static bool XmlBoolean(string s, bool defaultValue)
		{
			if (s.ToLower() == "true" || s.ToLower() == "yes")
			{
				return true;
			}
			if (s.ToLower() == "false" || s.ToLower() == "no")
			{
				return false;
			}
			// Only here does this overload differ from the one-argument form, returning the
			// caller's default for an empty string.
			if (s.Length == 0)
			{
				return defaultValue;
			}
			int i;
			if (int.TryParse(s, out i))
			{
				return i != 0;
			}
			throw new ArgumentException(string.Format("the string \"{0}\" is not a recognized boolean", s));
		}

		public static int GetRangeFirstPosition(XmlElement rangeElement)
		{
			return NonNull.NonNullNumber(rangeElement.GetAttribute("first"));
		}

		public static int GetRangeLastPosition(XmlElement rangeElement)
		{
			return NonNull.NonNullNumber(rangeElement.GetAttribute("last"));
		}
	}
}
