using System;

namespace LanveTec.ENController.Provider
{
	/**
	<summary>
	An enumeration of the two endpoints of the text range: the start and the end of the range content.
	</summary>
	
	<remarks>
	<para>
	This enum is <b>not</b> a [Flags] enumeration. Only one value can be used.
	</para>
	</remarks>
	*/
	public enum TextPatternRangeEndpoint
	{
		/// <summary>The start of the text range content.</summary>
		Start,
		
		/// <summary>The end of the text range content.</summary>
		End
	}

	/**
	<summary>
	An enumeration of the units of text used to enable navigation by text units.
	</summary>
	
	<remarks>
	<para>
	This enum is <b>not</b> a [Flags] enumeration. Only one value can be used.
	</para>
	<para>
	This enumeration is similar to the MSAA's text boundary flags, except that it identifies mutually
	exclusive boundary types.
	</para>
	</remarks>
	*/
	public enum TextUnit
	{
		/// <summary>Move through document text character by character. Support of this enum value is optional.</summary>
		Character,
		
		/// <summary>Move through document text format by format, where a format is defined by a continuous run of text sharing same formatting. Support of this enum value is optional.</summary>
		Format,
		
		/// <summary>Move through document text word by word.</summary>
		Word,
		
		/// <summary>Move through document text line by line, a line being defined as linear flow of text that is explicitly broken by a visual representation, like an edit control.</summary>
		Line,
		
		/// <summary>Move through document text paragraph by paragraph. Support of this enum value is optional.</summary>
		Paragraph,
		
		/// <summary>Move through document text page by page. Support of this enum value is optional.</summary>
		Page,
		
		/// <summary>Treat the whole document as a single unit.</summary>
		Document
	}

	/**
	<summary>
	A text range provider supports the ability to interact with a selection over some content (most commonly textual content)
	in a control that exposes the <see cref="ITextProvider"/> interface.
	</summary>
	
	<remarks>
	<para>
	This interface, and its parent interface <see cref="ITextProvider"/>, expose commonly used text pattern functionality.
	This pattern encapsulates the MSAA text pattern functionality, which was considered too complicated and
	inconsistent with <see cref="System.Windows.Automation"/> design.
	</para>
	<para>
	If an <see cref="ITextProvider"/> implementation does not actually have an underlying text model, but
	instead just implements the methods to be minimally functional and exposes <see
	cref="ValueProviderPattern"/> to indicate that it is text, then
	<see cref="ValueProviderPattern.Value"/> must be considered the text range.
	This means calling <see cref="AutomationElement.FromPoint(Point)"/> on any point within the source control's text
	and then attempting to get a text range from the result, or calling <see
	cref="ITextProvider.RangeFromChild"/>passing in the source control, must both return its own text
	range's Text as the string value of <see cref="ValueProviderPattern.Value"/>.  That is, the move and
	expand operations basically work as if the provider had a concept of its own text that were independent
	of other controls and elements in the tree.
	</para>
	</remarks>
	*/
	public interface ITextRangeProvider
	{
		// Methods
		/**
		<summary>
		Adds the text range to the collection of selected text ranges in a control that supports multiple,
		disjoint selections.
		</summary>
		
		<exception cref="ElementNotEnabledException">The automation object is
		disabled.</exception>
		<exception cref="InvalidOperationException">The element is not allowed to be
		selected or multiple, disjoint selections are not supported.</exception>
		*/
		void AddToSelection();
		
		/**
		<summary>
		Returns a text range subset of the current text range.
		</summary>

		<returns>A text range identical to the original and inheriting all enclosing text range
		properties.</returns>

		<exception cref="ElementNotEnabledException">The automation object is
		disabled.</exception>
		<exception cref="InvalidOperationException">The start of the original text range is greater than
		the end.</exception>
		*/
		ITextRangeProvider Clone();
		
		/// <summary>
		/// Unlike CompareEndpoints, this gives only a yes/no answer and no ordering. Callers that
		/// need to know which range comes first should use CompareEndpoints instead.
		/// </summary>
		bool Compare(ITextRangeProvider range);

		/**
		<summary>
		Returns an integer representing the endpoint relationship between two ranges.
		</summary>
		
		<returns>
		<para>
		-1 if the endpoint is before the StartPoint, 0 if the endpoint is equal to the StartPoint,
		and 1 if the endpoint is after the StartPoint.
		</para>
		<para>
		If the endpoints are at the same location in the message, they are of equal value.
		</para>
		</returns>

		<param name="endpoint">Start or End endpoint of the range.</param>
		<param name="targetRange">The target text range.</param>
		<param name="targetEndpoint">The start or end endpoint of the target range.</param>

		<exception cref="ElementNotEnabledException">The automation object is
		disabled.</exception>
		*/
		int CompareEndpoints(TextPatternRangeEndpoint endpoint, ITextRangeProvider targetRange, TextPatternRangeEndpoint targetEndpoint);
		
		/**
		<summary>
		Normalizes the text range by the specified text unit.
		</summary>
		
		<remarks>
		<para>
		The range is expanded if it is smaller than the specified unit, or shrunk if it is larger than
		the specified unit.
		</para>
		</remarks>
		
		<param name="unit">Unit by which to normalize the endpoints.</param>

		<exception cref="ElementNotEnabledException">The automation object is
		disabled.</exception>
		*/
		void ExpandToEnclosingUnit(TextUnit unit);
		
		/**
		<summary>
		Returns a new text range subset of the document text range filtered by a specified <see
		cref="System.Windows.Automation.AutomationElementIdentifiers"/> attribute.
		</summary>
		
		<returns>
		<para>
		The range at the attribute's value, or null if the requested attribute cannot be found.
		</para>
		<para>
		A value of AutomationElement.NotSupported is a valid result, if the text range does not support
		the requested attribute.
		</para>
		</returns>

		<param name="attribute">The property identifier for the attribute to search for.</param>
		<param name="value">The value of the attribute for which to search.</param>
		<param name="backward">True to search from the end toward the beginning of the document; otherwise false.</param>

		<exception cref="ElementNotEnabledException">The automation object is
		disabled.</exception>
		*/
		ITextRangeProvider FindAttribute(int attribute, object value, bool backward);

		/**
		<summary>
		Returns a new text range subset of the document text range filtered by a specified
		text string.
		</summary>
		
		<returns>
		The range of the requested text, or null if the text cannot be found.
		</returns>

		<param name="text">The text to search for within the span.</param>
		<param name="backward">True to search from the end toward the beginning of the
		document; otherwise false.</param>
		<param name="ignoreCase">True to perform a case-insensitive search; otherwise false.</param>

		<exception cref="ElementNotEnabledException">The automation object is
		disabled.</exception>
		*/
		ITextRangeProvider FindText(String text, bool backward, bool ignoreCase);

		/**
		<summary>Get the text of the text range.</summary>

		<param name="maxLength">Maximum length of the string to return, or -1 if no limit is
		required.</param>

		<returns>The text of the range, up to the maximum length requested.</returns>

		<exception cref="ElementNotEnabledException">The automation object is
		disabled.</exception>
		*/
		String GetText(int maxLength);

		/**
		<summary>
		Moves the text range forward or backward in increments of the specified unit.
		</summary>
		
		<returns>The number of units actually moved.</returns>
		
		<remarks>
		<para>
		The range moves as a single unit by setting the Start and End endpoints to the new location.
		For example, if the endpoints of the range cross two paragraphs and the unit is a paragraph,
		the movement is relative to the start endpoint. The Start and End endpoints are set to the
		start of that paragraph; the range is effectively moved to that paragraph.
		</para>
		</remarks>

		<param name="unit">The unit by which to measure the movement: See the enum {@link Automation.TextUnit}.</param>
		<param name="count">
		<para>
		The number of units by which to move. Zero is ignored, and the return value is zero.
		Negative values move backward.
		</para>
		<para>
		If this method moves the endpoints outside of the document range and the document is
		otherwise not empty, the endpoint is clamped to the first/last character of the document.
		</para>
		</param>

		<exception cref="ElementNotEnabledException">The automation object is
		disabled.</exception>
		*/
		int Move(TextUnit unit, int count);

		/**
		<summary>
		Moves the specified endpoint of the text range to the specified endpoint of another range.
		</summary>

		<remarks>
		<para>
		If the specified endpoints are at the same location of the message, the method does nothing (the move
		operation does not mark either endpoint as a current position).
		</para>
		</remarks>

		<param name="endpoint">The end point to move: Start or End endpoint within the current range.</param>
		<param name="targetRange">The text range to use as an endpoint for the change.</param>
		<param name="targetEndpoint">The end point of the target text range to use: Start or End endpoint.</param>

		<exception cref="ElementNotEnabledException">The automation object is
		disabled.</exception>
		*/
		void MoveEndpointByRange(TextPatternRangeEndpoint endpoint, ITextRangeProvider targetRange, TextPatternRangeEndpoint targetEndpoint);

		/**
		<summary>
		Moves the specified endpoint the specified number of units within the document range.
		</summary>
		
		<returns>The number of units actually moved.</returns>
		
		<param name="endpoint">The end point to move: Start or End endpoint of the current range.</param>
		<param name="unit">The unit by which to measure the movement: See the enum {@link Automation.TextUnit}.</param>
		<param name="count">
		<para>
		The number of units by which to move. Zero is ignored, and the return value is 0. Negative values move backward.
		</para>
		<para>
		If this method moves the endpoints outside of the document range and the document is
		otherwise not empty, the endpoint is clamped to the first/last character of the document.
		</para>
		</param>

		<exception cref="ElementNotEnabledException">The automation object is
		disabled.</exception>
		*/
		int MoveEndpointByUnit(TextPatternRangeEndpoint endpoint, TextUnit unit, int count);
		
		/**
		<summary>
		Removes the text range from the collection of selected text ranges in a control that supports multiple,
		disjoint selections.
		</summary>
		
		<remarks>
		<para>
		Keyboard and mouse state are not altered. The pre/post state of the modifier states (such as Shift,
		Ctrl, and so on) are identical
		</para>
		</remarks>

		<exception cref="ElementNotEnabledException">The automation object is disabled.</exception>
		<exception cref="InvalidOperationException">The element is not allowed to be
		unselected or multiple, disjoint selections are not supported.</exception>
		*/
		void RemoveFromSelection();
		
		/**
		<summary>Causes the text range to scroll until it is completely visible in the viewable area.</summary>
		
		<param name="alignToTop">
		<para>
		True if the text range should be scrolled so that it is vertically aligned with the top of the
		viewable area of the window.
		</para>
		<para>
		False if the text range should be scrolled so that it is vertically aligned with the bottom of the
		viewable area of the window.
		</para>
		</param>

		<exception cref="ElementNotEnabledException">The automation object is
		disabled.</exception>
		*/
		void ScrollIntoView(bool alignToTop);

		/**
		<summary>Selects a range of text. This causes the selection to occur.</summary>
		
		<remarks>
		<para>
		The caret is placed at the start and the selection spans to the end. This differs from the behavior of
		{@link System.Windows.Forms.TextBoxBase TextBoxBase} in <see cref="System.Windows.Forms"/>,
		in that it places the caret at the end and the selection does not include the caret.
		</para>
		</remarks>

		<exception cref="ElementNotEnabledException">The automation object is
		disabled.</exception>
		*/
		void Select();
		
	} // end ITextRangeProvider interface

} // end namespace
