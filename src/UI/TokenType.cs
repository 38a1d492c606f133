/*
 * Kinds of tokens a formula string is split into.
 */
using System;

namespace LanveTec.ENController.UI
{
	enum TokenType
	{
		Space,
		String,
		QuotedString,
		Reference,
		Number,
		Symbol,
		LParen,
		RParen,
		Comma,
		Function
	}
}
