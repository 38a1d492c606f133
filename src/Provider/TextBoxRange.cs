/*
 * Represents a span of a text box's text as a half-open character range and implements
 * ITextRangeProvider by reading and changing that box's Text and selection directly. The start
 * offset is inclusive and the end offset exclusive, so the length is always end - start, as in
 * GetText and Select. Ranges are equal only when they share the same text box instance and both
 * offsets. Seven of the provider operations throw NotSupportedException.
 */
using System;
using System.Windows.Forms;

namespace LanveTec.ENController.Provider
{
	/// <summary>
	/// a range of characters within the text of a text box
	/// </summary>
	public class TextBoxRange : ITextRangeProvider
	{
		private TextBoxBase textBox;
		/// <summary>
		/// Offset of the first character in the range.
		/// </summary>
		private int start;
		/// <summary>
		/// Offset one past the last character, so a range of 2..5 covers characters 2, 3 and 4.
		/// </summary>
		private int end;

		public TextBoxRange(TextBoxBase textBox, int start, int end)
		{
			this.textBox = textBox;
			this.start = start;
			this.end = end;
		}

		public TextBoxBase TextBox { get { return textBox; } }
		public int Start { get { return start; } set { start = value; } }
		public int End { get { return end; } set { end = value; } }

		#region ITextRangeProvider Members

		/// <summary>
		/// extend the current selection of the text box so that it includes this range
		/// </summary>
		public void AddToSelection()
		{
			// If the selection begins after the range, move its start back to the range start and
			// lengthen it so the old selection end stays put: selection 10 with length 5 (ending
			// at 15) and range start 4 gives length 5 + 6 = 11 from 4, still ending at 15.
			if (textBox.SelectionStart > start)
			{
				int length = textBox.SelectionLength + (textBox.SelectionStart - start);
				textBox.SelectionStart = start;
				textBox.SelectionLength = length;
			}
			// This check reads the start that may just have been moved, so the two steps must stay
			// in this order; with range end 20 and selection start 4, the length becomes 16.
			if (textBox.SelectionStart + textBox.SelectionLength < end)
				textBox.SelectionLength = end - textBox.SelectionStart;
		}

		public ITextRangeProvider Clone()
		{
			// The copy refers to the same text box, not to a copy of its text.
			return new TextBoxRange(textBox, start, end);
		}

		public bool Compare(ITextRangeProvider range)
		{
			// A range from any other provider type never compares equal.
			if (!(range is TextBoxRange))
				return false;

			TextBoxRange other = (TextBoxRange)range;
			return textBox == other.TextBox && start == other.Start && end == other.End;
		}

		public int CompareEndpoints(TextPatternRangeEndpoint endpoint, ITextRangeProvider targetRange, TextPatternRangeEndpoint targetEndpoint)
		{
			// A target of another provider type is reported as lying before this range.
			if (!(targetRange is TextBoxRange))
				return 1;

			int thisPosition, targetPosition;
			if (endpoint == TextPatternRangeEndpoint.Start)
				thisPosition = start;
			else
				thisPosition = end;

			if (targetEndpoint == TextPatternRangeEndpoint.Start)
				targetPosition = ((TextBoxRange)targetRange).Start;
			else
				targetPosition = ((TextBoxRange)targetRange).End;

			// The result is negative when this endpoint comes first, zero when both are at the
			// same offset, and positive otherwise; this start 3 against a target end 7 gives -4.
			return thisPosition - targetPosition;
		}

		public void ExpandToEnclosingUnit(TextUnit unit)
		{
			throw new NotSupportedException("The method or operation is not supported.");
		}

		public ITextRangeProvider FindAttribute(int attribute, object value, bool backward)
		{
			throw new NotSupportedException("The method or operation is not supported.");
		}

		/// <summary>
		/// look for the specified text within this range
		/// </summary>
		public ITextRangeProvider FindText(string text, bool backward, bool ignoreCase)
		{
			StringComparison comparison = ignoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture;
			int index;

			if (!backward)
			{
				// The forward search scans from start to the end of the whole text, so a match
				// that runs past End is rejected afterwards.
				index = TextBox.Text.IndexOf(text, start, comparison);
				if (index < 0 || index + text.Length > End)
					return null;

				return new TextBoxRange(TextBox, index, index + text.Length);
			}

			// The backward search runs on the substring, so its index is relative to start; a
			// match at 2 with start 5 is turned into the range 7..7 + length.
			index = TextBox.Text.Substring(start, end - start).LastIndexOf(text, comparison);
			if (index < 0)
				return null;

			return new TextBoxRange(TextBox, index + start, index + start + text.Length);
		}

		public string GetText(int maxLength)
		{
			// A negative maxLength means no limit, and the whole range is returned.
			if (end - start > maxLength && maxLength >= 0)
				return TextBox.Text.Substring(start, maxLength);

			return TextBox.Text.Substring(start, end - start);
		}

		public int Move(TextUnit unit, int count)
		{
			throw new NotSupportedException("The method or operation is not supported.");
		}

		public void MoveEndpointByRange(TextPatternRangeEndpoint endpoint, ITextRangeProvider targetRange, TextPatternRangeEndpoint targetEndpoint)
		{
			throw new NotSupportedException("The method or operation is not supported.");
		}

		public int MoveEndpointByUnit(TextPatternRangeEndpoint endpoint, TextUnit unit, int count)
		{
			throw new NotSupportedException("The method or operation is not supported.");
		}

		public void RemoveFromSelection()
		{
			throw new NotSupportedException("The method or operation is not supported.");
		}

		public void ScrollIntoView(bool alignToTop)
		{
			throw new NotSupportedException("The method or operation is not supported.");
		}

		/// <summary>
		/// focus the text box and select this range
		/// </summary>
		public void Select()
		{
			// The text box is focused before the selection is set.
			TextBox.Focus();
			TextBox.SelectionStart = start;
			TextBox.SelectionLength = end - start;
		}

		#endregion
	}
}
