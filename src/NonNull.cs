namespace LanveTec.ENController
{
	/// <summary>
	/// Turns values that may be null or empty into plain strings and numbers.
	/// </summary>
	internal static class NonNull
	{
		/// <summary>
		/// the text of the object, or an empty string for null
		/// </summary>
		internal static string NonNullString(object o)
		{
			if (o == null)
				return "";
			return o.ToString();
		}

		/// <summary>
		/// the number in the string, or 0 for an empty string
		/// </summary>
		internal static int NonNullNumber(string s)
		{
			if (string.IsNullOrEmpty(s))
				return 0;
			// int.Parse uses the current culture and throws for text that is not a number or does
			// not fit in an int.
			return int.Parse(s);
		}
	}
}
