/*
 * Tests the formula language behind assert by evaluating formulas against a Sample object, along
 * with the helpers it rests on: path splitting, range parsing and XML booleans. Culture-bound
 * cases switch the thread culture and restore it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

using LanveTec.ENController.UI;
using LanveTec.ENController.Utilities;
using Xunit;

namespace LanveTec.ENController.Tests
{
	/// <summary>
	/// An object whose properties formulas refer to.
	/// </summary>
	public class Sample
	{
		public string Name { get { return "Ann"; } }
		public int Count { get { return 3; } }
		public double Ratio { get { return 0.5; } }
		public bool Flag { get { return true; } }
		public List<string> Items { get { return new List<string> { "first", "second" }; } }
		public object Nothing { get { return null; } }
	}

	/// <summary>
	/// The rules that assert rests on: formulas, paths, ranges and booleans.
	/// </summary>
	public class FormulaTests
	{
		/// <summary>
		/// A fresh Controller per call supplies the EXISTS and LOCALIZE functions its constructor
		/// registers; Sample serves as both object arguments.
		/// </summary>
		private static FormulaValue Evaluate(string formula)
		{
			Controller controller = new Controller();
			ObjectController sample = new ObjectController(controller, new Sample());
			FormulaValue value = new FormulaValue(new BooleanPropertyType());
			value.EvaluateTokenTreeLayer(new Formula(controller, formula).TokenTree, sample, sample, controller);
			return value;
		}

		private static bool EvaluateIn(string cultureName, string formula)
		{
			// Restoring in finally keeps a failing formula from leaving later tests in the other
			// culture.
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo(cultureName);
			try
			{
				return Evaluate(formula).BooleanValue;
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		private static Exception Error(string formula)
		{
			// An error may come back as the value's Exception or be thrown; either counts as
			// reported.
			try
			{
				return Evaluate(formula).Exception;
			}
			catch (Exception ex)
			{
				return ex;
			}
		}

		/// <summary>
		/// Each case holds only with the usual precedence: TRUE OR FALSE AND FALSE is TRUE OR
		/// (FALSE AND FALSE), true, but false left to right; - 2 * 3 + 1 is -6 + 1.
		/// </summary>
		[Theory]
		[InlineData("1 + 2 * 3 = 7")]
		[InlineData("(1 + 2) * 3 = 9")]
		[InlineData("TRUE OR FALSE AND FALSE")]
		[InlineData("NOT 1 = 2")]
		[InlineData("1 < 2 AND 3 > 2")]
		[InlineData("NOT (TRUE AND FALSE)")]
		[InlineData("- 2 * 3 + 1 = -5")]
		[InlineData("TRUE = NOT FALSE")]
		public void KeepsPrecedence(string formula)
		{
			Assert.True(Evaluate(formula).BooleanValue);
		}

		/// <summary>
		/// The last case expects ranges to combine through their bounds: '5-9' - '1-3' spans 5-3=2
		/// to 9-1=8, '-1-2' * '3-4' has products -3, -4, 6 and 8, and '2-4' / '1-2' spans 2/2 to
		/// 4/1.
		/// </summary>
		[Theory]
		[InlineData("7 % 4 = 3 AND 10 / 4 = 2.5 AND 2 - 5 = -3 AND 1.5 * 2 = 3")]
		[InlineData("3 <> 4 AND 3 != 4 AND 3 < 4 AND 3 <= 3 AND 4 > 3 AND 4 >= 4")]
		[InlineData("'abc' < 'abd' AND 'b' > 'a' AND 'a' <= 'a' AND 'a' >= 'a' AND 'a' <> 'b' AND 'a' != 'b'")]
		[InlineData("'ab' & 'cd' = 'abcd' AND 'ab' + 'cd' = 'abcd'")]
		[InlineData("'it''s' = \"it's\"")]
		[InlineData("TRUE XOR FALSE AND NOT (TRUE XOR TRUE) AND (FALSE OR TRUE)")]
		[InlineData("TRUE = TRUE AND TRUE <> FALSE")]
		[InlineData("'2-8' = 0 + '5-9' - '1-3' AND '-4-8' = (0 + '-1-2') * '3-4' AND '1-4' = (0 + '2-4') / '1-2'")]
		public void AppliesEachOperatorFamily(string formula)
		{
			Assert.True(Evaluate(formula).BooleanValue);
		}

		[Theory]
		[InlineData("'3' + 4 = 7")]
		[InlineData("'2-4' = '1-3' + 1")]
		[InlineData("'x' & 5 = 'x5' AND 'x' & TRUE = 'xtrue'")]
		[InlineData("TRUE = 'yes' AND FALSE = 0 AND TRUE = 1")]
		[InlineData("{@Name} = 'Ann' AND {@Count} = 3 AND {@Ratio} * 2 = 1 AND {@Flag}")]
		[InlineData("{@Items[1]} = 'second'")]
		public void ConvertsTextNumbersAndBooleans(string formula)
		{
			Assert.True(Evaluate(formula).BooleanValue);
		}

		/// <summary>
		/// Booleans in arithmetic or ordering, a whole list, null, unknown paths and broken syntax
		/// must all report an error.
		/// </summary>
		[Theory]
		[InlineData("TRUE + 1")]
		[InlineData("TRUE * 2")]
		[InlineData("TRUE < FALSE")]
		[InlineData("TRUE & 'a'")]
		[InlineData("TRUE = 'maybe'")]
		[InlineData("{@Items}")]
		[InlineData("{@Nothing}")]
		[InlineData("{missing}")]
		[InlineData("1 + (2")]
		[InlineData("1 + 2)")]
		[InlineData("(1, 2) = 1")]
		[InlineData("1 # 2")]
		[InlineData("bogus")]
		[InlineData("NOT (TRUE < FALSE)")]
		public void ReportsBadValuesAndSyntax(string formula)
		{
			Assert.NotNull(Error(formula));
		}

		[Fact]
		public void ComputesExistsAndLocalize()
		{
			// Lower-case exists is expected to find EXISTS, and a missing path gives false rather
			// than an error.
			Assert.True(Evaluate("EXISTS({@Name}) AND NOT exists({missing/path})").BooleanValue);
			Assert.NotNull(Error("EXISTS"));
			Assert.NotNull(Error("EXISTS({@Name}, {@Count})"));
			Assert.NotNull(Error("LOCALIZE"));
			// German culture writes decimals with a comma, so '2.5' should become '2,5'.
			Assert.True(EvaluateIn("de-DE", "LOCALIZE('2.5') = '2,5'"));
		}

		[Fact]
		public void ReadsDecimalNumbersWhateverTheCulture()
		{
			// French culture also uses a comma, yet 2.5 must still parse as two and a half.
			Assert.True(EvaluateIn("fr-FR", "1 + 2.5 = 3.5"));
		}

		[Fact]
		public void SplitsPathsAtUnescapedSlashes()
		{
			ObjectController o = new ObjectController(new Controller(), new Sample());
			// A backslash escapes the next slash; a doubled backslash is one literal backslash, so
			// the slash after it still splits. The optional argument picks another separator.
			Assert.Equal(new[] { "a", "b/c" }, o.SplitFirstNode("a/b/c"));
			Assert.Equal(new[] { "a/b", "c" }, o.SplitFirstNode(@"a\/b/c"));
			Assert.Equal(new[] { @"a\", "b" }, o.SplitFirstNode(@"a\\/b"));
			Assert.Equal(new[] { "a" }, o.SplitFirstNode("a"));
			Assert.Equal(new[] { "Type", "name]" }, o.SplitFirstNode("Type[name]", '['));
		}

		[Fact]
		public void ParsesNumbersAndRanges()
		{
			double min, max;
			Assert.True(RangeConvert.TryParse("2.5", out min, out max));
			Assert.Equal(new[] { 2.5, 2.5 }, new[] { min, max });
			Assert.True(RangeConvert.TryParse("1-3", out min, out max));
			Assert.Equal(new[] { 1.0, 3.0 }, new[] { min, max });
			Assert.True(RangeConvert.TryParse("-2--1", out min, out max));
			Assert.Equal(new[] { -2.0, -1.0 }, new[] { min, max });
			// A dash with no upper bound gives 10 to 10; TryParseRange rejects a lone number.
			Assert.True(RangeConvert.TryParse("10- ", out min, out max));
			Assert.Equal(new[] { 10.0, 10.0 }, new[] { min, max });
			Assert.True(RangeConvert.TryParseStartingNumber("12abc", out min));
			Assert.Equal(12.0, min);
			Assert.False(RangeConvert.TryParse("abc", out min, out max));
			Assert.False(RangeConvert.TryParseRange("5", out min, out max));
		}

		[Fact]
		public void ReadsXmlBooleans()
		{
			// Any nonzero number is true, empty takes the given default (false if none), and
			// unknown words throw even with a default.
			Assert.True(XmlUtils.XmlBoolean("Yes") && XmlUtils.XmlBoolean("TRUE") && XmlUtils.XmlBoolean("2"));
			Assert.False(XmlUtils.XmlBoolean("no") || XmlUtils.XmlBoolean("false") || XmlUtils.XmlBoolean("0") || XmlUtils.XmlBoolean(""));
			Assert.True(XmlUtils.XmlBoolean("", true));
			Assert.False(XmlUtils.XmlBoolean("", false));
			Assert.Throws<ArgumentException>(() => XmlUtils.XmlBoolean("maybe"));
			Assert.Throws<ArgumentException>(() => XmlUtils.XmlBoolean("maybe", true));
		}
	}
}
