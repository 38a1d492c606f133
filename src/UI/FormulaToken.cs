using System;
using System.Collections.Generic;
using System.Globalization;
using LanveTec.ENController.UI.Functions;

namespace LanveTec.ENController.UI
{
	/// <summary>
	/// represents one node in a hierarchical scanned-and-tokenized formula
	/// </summary>
	class FormulaToken
	{
		/// <summary>
		/// A leaf token has a null SubTree, and a group node has a SubTree and no text. The parser
		/// tells them apart by SubTree alone.
		/// </summary>
		private TokenType tokenType;
		private string text;
		private IFormulaFunction formulaFunction;
		private IList<FormulaToken> subtree;

		public TokenType TokenType { get { return tokenType; } set { tokenType = value; } }
		public string Text { get { return text; } set { text = value; } }
		public IFormulaFunction FormulaFunction { get { return formulaFunction; } set { formulaFunction = value; } }
		public IList<FormulaToken> SubTree { get { return subtree; } set { subtree = value; } }
    }

	/// <summary>
	/// computes the value of a formula
	/// </summary>
	class Formula
	{
		public string Text;
		private Controller Controller;
		public IList<FormulaToken> TokenTree;

		/// <summary>
		/// constructor tests the text of the formula for proper structure and constructs a token tree from the formula
		/// </summary>
		/// <remarks>tokens are one of: symbol, string, number, parenthesis, comma, empty space, reference, or quote</remarks>
        /// <exception cref="System.ArgumentException">errors in formula scanning and translation to tokens</exception>
        public Formula(Controller controller, string text)
		{
            Controller = controller;
			Text = text;
			// The root node itself is dropped; its children are the top-level tokens after
			// grouping.
			TokenTree = this.CheckTokenTree(text).SubTree;
		}

		/// <summary>
		/// the functions which may be used in formulas
		/// </summary>
		private SortedList<string, IFormulaFunction> FormulaFunctions
		{
			get { return this.Controller.FormulaFunctions; }
		}

		/// <summary>
		/// scan the formula and convert it into a token tree so that order of operators and operands may be easily determined
		/// </summary>
		private FormulaToken CheckTokenTree(string formula)
		{
			List<FormulaToken> tokens = new List<FormulaToken>();

			FormulaToken ft;
			TokenType tt;
			int i, i2;
			// Each case sets i2 to the index just past its token, which drives the loop.
			for (i = 0; i < formula.Length; i = i2)
			{
				ft = new FormulaToken();
				tt = Formula.StartTokenType(formula[i]);
				ft.TokenType = tt;

				i2 = i + 1;
				switch (tt)
				{
					case TokenType.Space:
						// Whitespace runs become Space tokens, which MakeTokenTreeLayer later
						// drops.
						while (i2 < formula.Length && (formula[i2] == ' ' || formula[i2] == '\r' ||
							formula[i2] == '\n' || formula[i2] == '\t'))
							i2++;
						ft.Text = formula.Substring(i, i2 - i);
						break;
					case TokenType.LParen:
					case TokenType.RParen:
					case TokenType.Comma:
						ft.Text = formula.Substring(i, 1);
						break;
					case TokenType.Number:
						// A number grows one character at a time while the longer text still
						// parses as an invariant double, and stops at whitespace or a comma.
						// Example: in "12+3" the token is "12", because "12+" does not parse. The
						// comma is excluded because AllowThousands would otherwise read "1,2" as
						// one number and swallow argument separators.
						while (i2 < formula.Length && 
							!(formula[i2] == ' ' || formula[i2] == '\r' || formula[i2] == '\n' || 
							formula[i2] == '\t' || formula[i2] == ',' || 
							!double.TryParse(formula.Substring(i, i2 - i + 1), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double _)))
							i2++;
						ft.Text = formula.Substring(i, i2 - i);
						break;
					case TokenType.QuotedString:
						// The string ends at the same quote character it began with, and the
						// quotes are not part of Text. Example: 'it''s' gives it's. Without a
						// closing quote the string runs to the end of the formula.
						ft.Text = string.Empty;
						while (i2 < formula.Length)
						{
							if (formula[i2] == formula[i])
							{
								// a doubled quote character stands for one quote character
								if (i2 < formula.Length - 1 && formula[i2 + 1] == formula[i])
								{
									ft.Text += formula.Substring(i, 1);
									i2 += 2;
									continue;
								}
								i2++;
								break;
							}
							ft.Text += formula.Substring(i2, 1);
							i2++;
						}
						break;
					case TokenType.Reference:
						while (i2 < formula.Length && formula[i2] != '}')
							i2++;
						if (i2 < formula.Length)
							i2++;
						// Text is the name between the braces.
						ft.Text = formula.Substring(i + 1, i2 - i - 2);
						break;
					case TokenType.String:
						while (i2 < formula.Length &&
							((formula[i2] >= 'A' && formula[i2] <= 'Z') || (formula[i2] >= 'a' && formula[i2] <= 'z') ||
							(formula[i2] >= '0' && formula[i2] <= '9') || formula[i2] == '_'))
							i2++;
						ft.Text = formula.Substring(i, i2 - i);
						
						// NOT becomes a Symbol to match the NOT precedence entry. AND, OR and XOR
						// stay String tokens, matching their String entries.
						if (ft.Text.ToUpper() == "NOT")
						{
							ft.TokenType = TokenType.Symbol;
						}
						else
						{
							// Function names match regardless of case because the lookup uses the
							// upper-cased name.
							if (FormulaFunctions.ContainsKey(ft.Text.ToUpper()))
							{
								ft.TokenType = TokenType.Function;
								ft.FormulaFunction = FormulaFunctions[ft.Text.ToUpper()];
							}
						}
						break;
					case TokenType.Symbol:
						// The longest operator is tried first, so "<=" is one token while "=<" is
						// two.
						if (formula.Length >= (i + 3) && formula.Substring(i, 3) == "+/-")
						{
							i2 = i + 3;
						}
						else if (formula.Length >= (i + 2) && (formula.Substring(i, 2) == "!=" || formula.Substring(i, 2) == "<=" || formula.Substring(i, 2) == "<>" || formula.Substring(i, 2) == ">="))
							i2 = i + 2;
						else
							i2 = i + 1;

						ft.Text = formula.Substring(i, i2 - i);
						break;
				}

				tokens.Add(ft);
			}

			i2 = 0;
			FormulaToken root = Formula.MakeTokenTreeLayer(tokens, 0, false, out i2);
			if (i2 < tokens.Count)
				throw new InvalidOperationException("the specified formula has an unbalanced right parentheses");

			// Levels are applied from loosest to tightest: OR and XOR, AND, NOT, comparisons, + -
			// +/-, then / * & %. Each pass splits at operators of its level and groups the
			// operands, so tighter levels end up deeper in the tree. Example: "a OR b AND c"
			// becomes [a, OR, [b, AND, c]].
			List<FormulaToken> precedenceLevel = new List<FormulaToken>();
			ft = new FormulaToken();
			ft.TokenType = TokenType.String;
			ft.Text = "OR";
			precedenceLevel.Add(ft);
			ft = new FormulaToken();
			ft.TokenType = TokenType.String;
			ft.Text = "XOR";
			precedenceLevel.Add(ft);
			AddPrecedenceLevel(root, precedenceLevel);
			precedenceLevel.Clear();

			ft = new FormulaToken();
			ft.TokenType = TokenType.String;
			ft.Text = "AND";
			precedenceLevel.Add(ft);
			AddPrecedenceLevel(root, precedenceLevel);
			precedenceLevel.Clear();

			ft = new FormulaToken();
			ft.TokenType = TokenType.Symbol;
			ft.Text = "NOT";
			precedenceLevel.Add(ft);
			AddPrecedenceLevel(root, precedenceLevel);
			precedenceLevel.Clear();

			ft = new FormulaToken();
			ft.TokenType = TokenType.Symbol;
			ft.Text = "=";
			precedenceLevel.Add(ft);
			ft = new FormulaToken();
			ft.TokenType = TokenType.Symbol;
			ft.Text = ">";
			precedenceLevel.Add(ft);
			ft = new FormulaToken();
			ft.TokenType = TokenType.Symbol;
			ft.Text = ">=";
			precedenceLevel.Add(ft);
			ft = new FormulaToken();
			ft.TokenType = TokenType.Symbol;
			ft.Text = "<";
			precedenceLevel.Add(ft);
			ft = new FormulaToken();
			ft.TokenType = TokenType.Symbol;
			ft.Text = "<=";
			precedenceLevel.Add(ft);
			ft = new FormulaToken();
			ft.TokenType = TokenType.Symbol;
			ft.Text = "<>";
			precedenceLevel.Add(ft);
			ft = new FormulaToken();
			ft.TokenType = TokenType.Symbol;
			ft.Text = "!=";
			precedenceLevel.Add(ft);
			AddPrecedenceLevel(root, precedenceLevel);
			precedenceLevel.Clear();

			ft = new FormulaToken();
			ft.TokenType = TokenType.Symbol;
			ft.Text = "+";
			precedenceLevel.Add(ft);
			ft = new FormulaToken();
			ft.TokenType = TokenType.Symbol;
			ft.Text = "-";
			precedenceLevel.Add(ft);
			ft = new FormulaToken();
			ft.TokenType = TokenType.Symbol;
			ft.Text = "+/-";
			precedenceLevel.Add(ft);
			AddPrecedenceLevel(root, precedenceLevel);
			precedenceLevel.Clear();

			ft = new FormulaToken();
			ft.TokenType = TokenType.Symbol;
			ft.Text = "/";
			precedenceLevel.Add(ft);
			ft = new FormulaToken();
			ft.TokenType = TokenType.Symbol;
			ft.Text = "*";
			precedenceLevel.Add(ft);
			ft = new FormulaToken();
			ft.TokenType = TokenType.Symbol;
			ft.Text = "&";
			precedenceLevel.Add(ft);

			ft = new FormulaToken();
			ft.TokenType = TokenType.Symbol;
			ft.Text = "%";
			precedenceLevel.Add(ft);
			AddPrecedenceLevel(root, precedenceLevel);

			return root;
		}

		/// <summary>
		/// return the TokenType indicated by the first character of a formula (or subformula) token
		/// </summary>
		private static TokenType StartTokenType(char c)
		{
			// Any character not listed here throws.
			switch (c)
			{
				case '\t':
				case '\n':
				case '\r':
				case ' ':
					return TokenType.Space;
				case '(':
					return TokenType.LParen;
				case ')':
					return TokenType.RParen;
				case '"':
				case '\'':
					return TokenType.QuotedString;
				case '{':
					return TokenType.Reference;
				case '<':
				case '>':
				case '=':
				case '+':
				case '-':
				case '/':
				case '*':
				case '!':
				case '&':
				case '%':
					return TokenType.Symbol;
				case ',':
					return TokenType.Comma;
				default:
					// A leading '.' starts a number.
					if ((c >= '0' && c <= '9') || c == '.')
						return TokenType.Number;
					if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '_')
						return TokenType.String;
					break;
			}

			throw new System.ArgumentException(string.Format(
				"the character \"{0}\" is not recognized as the first character of a formula token", c.ToString()));
		}

		/// <summary>
		/// look for the parts of a formula that are within one set of balanced parentheses
		/// </summary>
		/// <param name="tokenSet">the tokenized formula</param>
		/// <param name="firstToken">the first token to process at this level (not including a left parenthesis)</param>
		/// <param name="needRightParen">true if the scan was begun on or within a set of parentheses</param>
		/// <param name="nextToken">the next token following this balanced subformula</param>
		/// <exception cref="System.ArgumentException">an unbalanced right or left parenthesis</exception>
		/// <returns>the token tree for the balanced subformula</returns>
		private static FormulaToken MakeTokenTreeLayer(IList<FormulaToken> tokenSet, int firstToken, bool needRightParen, out int nextToken)
		{
			FormulaToken ret = new FormulaToken();
			ret.SubTree = new List<FormulaToken>();
			// Index of the first child of the argument being collected. Earlier arguments have
			// each been collapsed to a single child.
			int firstArgToken = 0;

			nextToken = firstToken;
			while (nextToken < tokenSet.Count)
			{
				FormulaToken ft = tokenSet[nextToken];
				switch (ft.TokenType)
				{
					case TokenType.RParen:
						if (needRightParen)
						{
							nextToken++;
							// At ')' the tokens of the last argument are always wrapped in one
							// node, even a single token, so the group for "(a)" holds one node
							// that holds a.
							if (ret.SubTree.Count > firstArgToken)
							{
								FormulaToken ft1 = new FormulaToken();
								ft1.SubTree = new List<FormulaToken>();
								while (ret.SubTree.Count > firstArgToken)
								{
									ft1.SubTree.Add(ret.SubTree[firstArgToken]);
									ret.SubTree.RemoveAt(firstArgToken);
								}
								ret.SubTree.Add(ft1);
							}
							return ret;
						}
						throw new ArgumentException("the specified formula has an unbalanced right parenthesis");
					case TokenType.LParen:
						// The nested call returns with nextToken just past the matching ')'.
						ret.SubTree.Add(MakeTokenTreeLayer(tokenSet, nextToken + 1, true, out nextToken));
						break;
					case TokenType.Comma:
						if (ret.SubTree.Count == 0)
							throw new ArgumentException("the formula contains an unexpected comma following a left parenthesis");
						if (ret.SubTree.Count == firstArgToken)
							throw new ArgumentException("the formula contains an unexpected comma following a comma");
						// The finished argument's tokens become one child when there is more than
						// one.
						MakeLevel(ret, firstArgToken, ret.SubTree.Count);
						firstArgToken++;
						nextToken++;
						break;
					default:
						if (ft.TokenType != TokenType.Space)
						{
							ret.SubTree.Add(ft);
							nextToken++;
						}
						else
						{
							nextToken++;
						}
						break;
				}
			}
			if (needRightParen)
				throw new ArgumentException("the specified formula has an unbalanced left parenthesis");

			return ret;
		}

		/// <summary>
		/// develop the parse tree of a formulaToken according to its operator and operand precedence
		/// </summary>
		/// <param name="formulaToken">the node to parse the tree for the precedence level</param>
		/// <param name="precedenceLevel">the list of operator elements to match for parse tree generation</param>
		private static void AddPrecedenceLevel(FormulaToken formulaToken, IList<FormulaToken> precedenceLevel)
		{
			if (formulaToken.SubTree == null)
				return;

			int i, i2 = 0;

			for (i = 0; i < formulaToken.SubTree.Count; i++)
			{
				if (formulaToken.SubTree[i].SubTree == null)
				{
					FormulaToken ft = formulaToken.SubTree[i];
					foreach (FormulaToken ft1 in precedenceLevel)
					{
						// ToUpper lets "and" match, and the type check keeps a quoted "AND" from
						// matching.
						if (ft1.TokenType == ft.TokenType && ft1.Text == ft.Text.ToUpper()
							&& !(ft1.Text == "NOT" && i > 0 && formulaToken.SubTree[i - 1].SubTree == null && formulaToken.SubTree[i - 1].TokenType == TokenType.Symbol))
						{
							// Groups the operand before the operator into one node, then moves i
							// to the operator and i2 to the first operand token after it. Example
							// at the + level: [a, *, b, +, c] becomes [[a, *, b], +, c] with i = 1
							// and i2 = 2.
							Formula.MakeLevel(formulaToken, i2, i);
							i = Math.Min(i, i2 + 1);
							i2 = i + 1;
							break;
						}
					}
				}
				else
					Formula.AddPrecedenceLevel(formulaToken.SubTree[i], precedenceLevel);
			}

			// The operand after the last operator is grouped too. If nothing matched, the children
			// stay as they were.
			if (i2 > 0)
				Formula.MakeLevel(formulaToken, i2, formulaToken.SubTree.Count);
		}

		/// <summary>
		/// posterior to nextArgToken up to but not including i is not a single token.
		/// degenerate this subtree of formula
		/// </summary>
		/// <param name="formulaToken">the formula node to modify the subtree of</param>
		/// <param name="nextArgToken">the first child which requires subtree creation</param>
		/// <param name="i">the stopping child for tree modification</param>
		private static void MakeLevel(FormulaToken formulaToken, int nextArgToken, int i)
		{
			// A single token is left as it is.
			if ((i - nextArgToken) > 1)
			{
				FormulaToken newFt = new FormulaToken();
				newFt.SubTree = new List<FormulaToken>();

				while (i > nextArgToken)
				{
					newFt.SubTree.Add(formulaToken.SubTree[nextArgToken]);
					formulaToken.SubTree.RemoveAt(nextArgToken);
					i--;
				}

				// After the loop i equals nextArgToken, so the group takes the place of the
				// removed run.
				formulaToken.SubTree.Insert(i, newFt);
			}
		}
	}
}
