/*
 * Evaluates a tokenized formula into one typed value held by this object, parsing and computing in
 * the same pass. EvaluateTokenTreeLayer reads a first operand and then applies each following
 * operator from left to right. It builds each right operand with the constructor that takes a
 * shared ref index, which consumes as many tokens as that operand needs. References are resolved
 * from the sco object and copied from value controllers, and functions write their result straight
 * into this object. Type errors and failed conversions are kept in Exception and make later
 * operators stop, while malformed token sequences throw ArgumentException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using LanveTec.ENController.Utilities;
using System.Xml;

namespace LanveTec.ENController.UI
{
	internal class FormulaValue : GridValue
	{
		/// <summary>
		/// Holds the first evaluation error. While it is set, the layer loop stops and each
		/// operator method returns early or passes the error on.
		/// </summary>
		private System.Exception exception;

		public FormulaValue()
			: base(null)
		{
		}

		public FormulaValue(IPropertyType propertyType)
			: base(propertyType)
		{
		}

		/// <summary>
		/// The property type fills this value from newValue, so what is stored depends on that
		/// type's conversion.
		/// </summary>
		public FormulaValue(IPropertyType propertyType, object newValue)
			: base(propertyType)
		{
			propertyType.UpdateCellValue(this, newValue);
		}

		/// <summary>
		/// Copies another grid value by letting its property type write that value into this one.
		/// </summary>
		public FormulaValue(GridValue gridValue)
			: base(gridValue.PropertyType)
		{
			gridValue.PropertyType.UpdateCellValue(this, gridValue);
		}

		/// <summary>
		/// Evaluates the single operand that starts at tokenTreeLayer[i] and leaves i at the first
		/// token after it, so the caller can read the next operator from there.
		/// </summary>
		public FormulaValue(IList<FormulaToken> tokenTreeLayer,
						ref int i,
						ObjectController sco,
						ObjectController thisObject,
						Controller formulaListener)
			: base(null)
		{
			if (tokenTreeLayer[i].SubTree == null)
			{
				FormulaToken currentToken = tokenTreeLayer[i];
				switch (currentToken.TokenType)
				{
					// Delimiters produce no value and do not advance i.
					case TokenType.LParen:
					case TokenType.RParen:
					case TokenType.Comma:
						break;
					case TokenType.QuotedString:
						SetString(currentToken.Text);
						i++;
						break;
					// Resolves the reference text starting from sco and copies the value found
					// there. An unresolvable target or one that holds no value throws.
					case TokenType.Reference:
						this.ReferenceValue(currentToken.Text, sco, thisObject, formulaListener);
						i++;
						break;
					// The invariant culture makes 1.5 parse the same under every locale. Equal
					// bounds mark a single number rather than a range.
					case TokenType.Number:
						this.SetNumber(double.Parse(currentToken.Text, CultureInfo.InvariantCulture), double.Parse(currentToken.Text, CultureInfo.InvariantCulture));
						i++;
						break;
					// Within an operand only NOT may appear as a symbol. It also consumes the
					// operand after it, so NOT TRUE leaves i two tokens further on.
					case TokenType.Symbol:
						if (currentToken.Text == "NOT")
						{
							i = i + 1;
							FormulaValue argument = new FormulaValue(tokenTreeLayer, ref i, sco, thisObject, formulaListener);
							if (argument.PropertyType is BooleanPropertyType)
							{
								SetBoolean(!argument.BooleanValue);
							}
							else
							{
								// A failed operand passes its own error on; only otherwise is a
								// new type error recorded.
								if (argument.Exception != null)
								{
									Exception = argument.Exception;
								}
								else
								{
									Exception = new ArgumentException("the token following a NOT is not a Boolean value");
								}
							}
		
						}
						else
						{
							throw new ArgumentException(string.Format("the symbol \"{0}\" can not follow another symbol", currentToken.Text));
						}
						break;
					case TokenType.Function:
						// A function followed by a parenthesized group takes that group's tokens
						// as its arguments and consumes two tokens. Otherwise it is called with no
						// argument list and consumes one. For a function at i = 3 followed by a
						// group, i becomes 5.
						if (i + 1 >= tokenTreeLayer.Count || tokenTreeLayer[i + 1].SubTree == null)
						{
							currentToken.FormulaFunction.ComputeValue(null,
								sco,
								thisObject,
								formulaListener,
								this);
							i++;
						}
						else
						{
							currentToken.FormulaFunction.ComputeValue(tokenTreeLayer[i + 1].SubTree,
								sco,
								thisObject,
								formulaListener,
								this);
							i = i + 2;
						}
						break;
					case TokenType.String:
						// Unquoted TRUE and FALSE are matched in any letter case as Boolean
						// literals. Any other bare word becomes text here, whereas
						// EvaluateArgument rejects it.
						if (currentToken.Text.ToUpper() == "TRUE" || currentToken.Text.ToUpper() == "FALSE")
						{
							this.SetBoolean(currentToken.Text.ToUpper() == "TRUE");
						}
						else
						{
							this.SetString(currentToken.Text);
						}
						i++;
						break;
				}
			}
			else
			{
				// A token with a subtree is a nested group: the whole group is evaluated into this
				// value and counts as one token.
				this.EvaluateTokenTreeLayer(tokenTreeLayer[i].SubTree, sco, thisObject, formulaListener);
				i++;
			}
		}

		public FormulaValue(FormulaToken token,
							ObjectController sco,
							ObjectController thisObject,
							Controller formulaListener)
			: base(null)
		{
			EvaluateArgument(token, sco, thisObject, formulaListener);
		}

		/// <summary>
		/// The type is taken from the cell first, then that type copies the cell's contents into
		/// this value.
		/// </summary>
		private void CopyData(ValueController dataGridCell)
		{
			SetPropertyType(dataGridCell.PropertyType);
			dataGridCell.PropertyType.UpdateCellValue(this, dataGridCell);
		}

		public System.Exception Exception
		{
			get
			{
				return exception;
			}

			set
			{
				exception = value;
			}
		}

		#region Conversions

		/// <summary>
		/// Modifies the current type so that it is suitable for a numeric operation.
		/// </summary>
		internal void ConvertToNumber(IPropertyType numericPropertyType)
		{
			// Numbers need no change. Text is converted through the numeric type, and a parse
			// failure is recorded rather than thrown. Any other type records an error only if none
			// is already set, so the first error is kept.
			if (PropertyType is NumericPropertyType)
			{
				return;
			}
			else if (PropertyType is TextPropertyType)
			{
				try
				{
					ConvertToValue(numericPropertyType, Value);
				}
				catch (Exception ex)
				{
					Exception = ex;
				}
			}
			else
			{
				if (Exception == null)
				{
					Exception = new ArgumentException("a value could not be converted into a number");
				}
			}
		}
		
		/// <summary>
		/// Modifies the current type so that it is suitable for a date operation.
		/// </summary>
		internal void ConvertToDate(IPropertyType dateTimePropertyType)
		{
			// No conversion is attempted here. Anything that is not already a date records an
			// error unless one is already set.
			if (PropertyType is DateTimePropertyType)
			{
				return;
			}
			else
			{
				if (Exception == null)
				{
					Exception = new ArgumentException("a value could not be converted into a timestamp");
				}
			}
		}

		/// <summary>
		/// Modifies the current type so that it is suitable for a boolean operation.
		/// </summary>
		internal void ConvertToBoolean(IPropertyType booleanPropertyType)
		{
			if (PropertyType is BooleanPropertyType)
			{
				return;
			}
			else if (PropertyType.GetType() == typeof(TextPropertyType))
			{
				ConvertToValue(booleanPropertyType,
					XmlUtils.XmlBoolean(Value.ToString()));
			}
			else if (PropertyType is NumericPropertyType)
			{
				// A number counts as true when its lower bound is nonzero, so 0 gives false and 3
				// gives true.
				ConvertToValue(booleanPropertyType, MinValue != 0);
			}
			else
			{
				if (Exception == null)
				{
					Exception = new ArgumentException("a value could not be converted into a boolean value");
				}
			}
		}

		/// <summary>
		/// Modifies the current type so that it is suitable for a string operation.
		/// </summary>
		internal void ConvertToString(IPropertyType stringPropertyType)
		{
			if (PropertyType.GetType() == typeof(TextPropertyType))
			{
				return;
			}
			else if (PropertyType.GetType() == typeof(BooleanPropertyType))
			{
				// A Boolean whose Value is a bool becomes true or false in XML form. If Value is
				// not a bool, nothing changes and no error is recorded.
				if (Value is bool)
				{
					ConvertToValue(stringPropertyType, XmlConvert.ToString((bool)Value));
				}
			}
			else if (PropertyType is NumericPropertyType)
			{
				// A single number prints as one value, and a range prints its bounds joined by a
				// hyphen, so bounds 2 and 5 give 2-5.
				if (MinValue == MaxValue)
				{
					ConvertToValue(stringPropertyType, MinValue.ToString());
				}
				else
				{
					ConvertToValue(stringPropertyType, MinValue.ToString() + "-" + MaxValue.ToString());
				}
			}
			else
			{
				if (Exception == null)
				{
					Exception = new ArgumentException("a value could not be converted into a boolean value");
				}
			}
		}

		#endregion

		/// <summary>
		/// Evaluates one token on its own. Unlike the ref index constructor it advances no cursor
		/// and calls a function with no argument list. It also throws for any symbol and accepts a
		/// bare word only as TRUE or FALSE.
		/// </summary>
		public void EvaluateArgument(FormulaToken token,
							ObjectController sco,
							ObjectController thisObject,
							Controller formulaListener)
		{
			if (token.SubTree != null)
			{
				EvaluateTokenTreeLayer(token.SubTree, sco, thisObject, formulaListener);
			}
			else
			{
				switch (token.TokenType)
				{
					case TokenType.Symbol:
						{
							throw new ArgumentException(string.Format("the symbol \"{0}\" can not be evaluated in isolation",
								token.Text)
								);
						}
						
					case TokenType.Function:
						{
							token.FormulaFunction.ComputeValue(null,
								sco,
								thisObject,
								formulaListener,
								this);
							break;
						}
						
					case TokenType.String:
						{
							if (token.Text.ToUpper() == "TRUE")
							{
								SetBoolean(true);
							}
							else if (token.Text.ToUpper() == "FALSE")
							{
								SetBoolean(false);
							}
							else
							{
								throw new ArgumentException(string.Format("the string \"{0}\" is not recognized",
									token.Text));
							}
							break;
						}
						
					case TokenType.QuotedString:
						{
							SetString(token.Text);
							break;
						}
						
					case TokenType.Reference:
						{
							ReferenceValue(token.Text, sco, thisObject, formulaListener);
							break;
						}
						
					case TokenType.Number:
						{
							SetNumber(double.Parse(token.Text, CultureInfo.InvariantCulture), double.Parse(token.Text, CultureInfo.InvariantCulture));
							break;
						}
						
					default:
						{
							break;
						}
				}
			}
		}

		/// <summary>
		/// Processes the tokenized form of a formula
		/// </summary>
		/// <param name="tokens">An ArrayList of FormulaTokens</param>
		public void EvaluateTokenTreeLayer(IList<FormulaToken> tokens,
										ObjectController sco,
										ObjectController thisObject,
										Controller formulaListener)
		{
			// Evaluates one token layer strictly left to right with no operator precedence. For 2
			// + 3 * 4 it reads 2, adds 3 to get 5, then multiplies by 4 to give 20.
			int j = 0;
			FormulaToken currentToken;
			if (tokens[j].SubTree == null)
			{
				currentToken = tokens[j];
				// A leading equals sign is skipped so that a formula may be written as =A + B.
				if (currentToken.TokenType == TokenType.Symbol
					&& currentToken.Text == "=")
				{
					j++;
					currentToken = tokens[j];
				}
				switch (currentToken.TokenType)
				{
					case TokenType.Symbol:
						{
							if (currentToken.Text == "+"
								|| currentToken.Text == "-"
								|| currentToken.Text == "+/-")
							{
								// A prefix sign sets this value to zero without advancing j, so
								// the loop below reads the same sign as a binary operator: -5 is
								// evaluated as 0 - 5 and gives -5.
								SetNumber(0, 0);
							}
							else if (currentToken.Text.ToUpper() == "NOT")
							{
								// NOT likewise stays unconsumed. The loop's NOT case then replaces
								// this placeholder with the negation of the operand that follows.
								SetBoolean(true);
							}
							else
							{
								throw new ArgumentException(string.Format("the symbol \"{0}\" is not a prefix symbol",
									currentToken.Text));
							}
							break;
						}
					case TokenType.Function:
						// Same argument rule as in the operand constructor: a following group is
						// the argument list and is consumed together with the function.
						if (j + 1 >= tokens.Count || tokens[j+1].SubTree == null)
						{
							currentToken.FormulaFunction.ComputeValue(null,
								sco,
								thisObject,
								formulaListener,
								this);
							j++;
						}
						else
						{
							currentToken.FormulaFunction.ComputeValue(tokens[j+1].SubTree,
								sco,
								thisObject,
								formulaListener,
								this);
							j = j + 2;
						}
						break;
					case TokenType.String:
						{
							if (currentToken.Text.ToUpper() == "TRUE")
							{
								SetBoolean(true);
								j++;
							}
							else if (currentToken.Text.ToUpper() == "FALSE")
							{
								SetBoolean(false);
								j++;
							}
							else
							{
								throw new ArgumentException(string.Format("the string \"{0}\" is not recognized",
									currentToken.Text));
							}
							break;
						}
					case TokenType.QuotedString:
						{
							SetString(currentToken.Text);
							j++;
							break;
						}
					case TokenType.Reference:
						{
							ReferenceValue(currentToken.Text, sco, thisObject, formulaListener);
							j++;
							break;
						}
					case TokenType.Number:
						{
							SetNumber(double.Parse(currentToken.Text, CultureInfo.InvariantCulture), double.Parse(currentToken.Text, CultureInfo.InvariantCulture));
							j++;
							break;
						}
					default:
						{
							break;
						}
				}
				
			}
			else
			{
				// A layer that opens with a group evaluates that group recursively as its first
				// operand.
				EvaluateTokenTreeLayer(tokens[j].SubTree, sco, thisObject, formulaListener);
				j++;
			}
			// Each pass expects an operator token at j. Evaluation stops at the end of the layer
			// or at the first recorded error, and any later tokens are left unread.
			while (j < tokens.Count && Exception == null)
			{
				if (tokens[j].SubTree == null)
				{
					currentToken = tokens[j];
					if (currentToken.TokenType == TokenType.Symbol)
					{
						j++;
						// The right operand is built from the tokens after the operator and moves
						// j past them.
						FormulaValue g = new FormulaValue(tokens, ref j, sco, thisObject, formulaListener);
						switch (currentToken.Text.ToUpper())
						{
							case "+":
								{
									Add(g);
									break;
								}
							case "-":
								{
									Subtract(g);
									break;
								}
							case "*":
								{
									Multiply(g);
									break;
								}
							case "/":
								{
									Divide(g);
									break;
								}
							case "=":
								{
									// With a FormulaValue argument this binds to the comparison
									// method of this class rather than to object.Equals, and it
									// replaces this value with the Boolean result.
									this.Equals(g);
									break;
								}
							case ">":
								{
									GreaterThan(g);
									break;
								}
							case ">=":
								{
									GreaterThanEquals(g);
									break;
								}
							case "<":
								{
									LessThan(g);
									break;
								}
							case "<>":
							case "!=":
								{
									NotEquals(g);
									break;
								}
							case "<=":
								{
									LessThanEquals(g);
									break;
								}
							case "&":
								{
									Concatenate(g);
									break;
								}
							case "%":
								{
									Modulus(g);
									break;
							}
							// Reached for a leading NOT, whose placeholder value true is
							// overwritten here.
							case "NOT":
								{
									if (g.Exception != null)
										Exception = g.Exception;
									else
										SetBoolean(!(g.BooleanValue));
									break;
								}
							default:
								{
									throw new ArgumentException(
										string.Format("the symbol \"{0}\" is not a valid token",
										currentToken.Text));
								}
						}
					}
					else if (currentToken.TokenType == TokenType.String)
					{
						if (currentToken.Text.ToUpper() == "AND")
						{
							j++;
							// AND short-circuits: when the left side is already false, the right
							// operand is not evaluated and exactly one token is skipped in its
							// place.
							if (BooleanValue)
							{
								BooleanAnd(new FormulaValue(tokens, ref j, sco, thisObject, formulaListener));
							}
							else
							{
								j++;
							}
						}
						else if (currentToken.Text.ToUpper() == "OR")
						{
							j++;
							// OR short-circuits the same way when the left side is already true.
							if (!BooleanValue)
							{
								BooleanOr(new FormulaValue(tokens, ref j, sco, thisObject, formulaListener));
							}
							else
							{
								j++;
							}
						}
						else if (currentToken.Text.ToUpper() == "XOR")
						{
							j++;
							// XOR needs both sides, so its right operand is always evaluated.
							BooleanXOr(new FormulaValue(tokens, ref j, sco, thisObject, formulaListener));
						}
						else
						{
							// An unknown word in operator position is recorded rather than thrown,
							// which ends the loop.
							Exception = new ArgumentException(string.Format("the string \"{0}\" is not recognized",
									currentToken.Text));
						}
					}
					else
					{
						throw new ArgumentException(string.Format("the syntax for the formula token \"{0}\" is not valid",
							currentToken.Text));
					}
				}
				else
				{
					// A group directly after an operand means two operands stand side by side with
					// no operator between them.
					throw new ArgumentException("the syntax for the formula is not valid; an operator is missing");
				}
			}
		}

		/// <summary>
		/// Finds the value located at the path <paramref name="referenceText"/>
		/// when starting from a current document root <paramref name="sco"/>.
		/// </summary>
		public void ReferenceValue(string referenceText, ObjectController sco,
			ObjectController thisObject, Controller formulaListener)
		{
			// Only sco is used to resolve the path.
			ObjectController reference = ResolveReference(referenceText, sco, thisObject);
			if (reference is ValueController)
			{
				CopyData((ValueController)reference);
			}
			else if (reference == null)
			{
				// A missing target throws an ArgumentException and a target that holds no value
				// throws an InvalidOperationException. Neither is stored in Exception.
				throw new ArgumentException("the object of type \"null\" can not be converted into a value");
			}
			else
			{
				throw new InvalidOperationException("the object of type \"" + reference.GetType().Name
					+ "\" can not be converted into a value");
			}

		}

		public ObjectController ResolveReference(string referenceText, ObjectController sco,
			ObjectController thisObject)
		{
			return sco.Resolve(referenceText);
		}

		/// <summary>
		/// Implements the + operator
		/// </summary>
		public void Add(FormulaValue source)
		{
			// An error in the right operand is taken over unchanged before any conversion.
			if (source.Exception != null)
			{
				Exception = source.Exception;
				return;
			}

			// When one side is numeric and the other is text that is not numeric, the text side is
			// converted through the numeric side's type. Text 5 plus the number 3 is then added as
			// two numbers.
			if (source.PropertyType is NumericPropertyType && PropertyType is TextPropertyType
				&& !(PropertyType is NumericPropertyType))
			{
				// The token is treated as a Number so that type conversions are proper.
				ConvertToNumber(source.PropertyType);
			}
			else if (source.PropertyType is TextPropertyType && !(source.PropertyType is NumericPropertyType)
				&& PropertyType is NumericPropertyType)
			{
				// The token is treated as a Number so that type conversions are proper.
				source.ConvertToNumber(PropertyType);
			}

			if (Exception != null)
			{
				return;
			}

			try
			{
				// Dispatch is on this operand's type, with dates checked first. An exception
				// thrown by the type's own operation is caught and recorded.
				if (PropertyType is DateTimePropertyType)
				{
					((DateTimePropertyType)PropertyType).Add(this, source);
				}
				else if (PropertyType is NumericPropertyType)
				{
					((NumericPropertyType)PropertyType).Add(this, source);
				}
				else if (PropertyType is TextPropertyType)
				{
					((TextPropertyType)PropertyType).Add(this, source);
				}
				else
				{
					Exception = new InvalidOperationException(string.Format(
						"the value \"{0}\" can not be added to \"{1}\"",
						source.Value.ToString(), Value.ToString()));
				}
			}
			catch (Exception ex)
			{
				Exception = ex;
			}
		}

		/// <summary>
		/// Implements the - operator
		/// </summary>
		public void Subtract(FormulaValue source)
		{
			// A null source skips the error and conversion checks and goes straight to the type's
			// operation.
			if (source != null)
			{
				if (source.Exception != null)
				{
					Exception = source.Exception;
					return;
				}

				if (source.PropertyType is NumericPropertyType && PropertyType.GetType() == typeof(TextPropertyType))
				{
					// The token is treated as a Number so that type conversions are proper.
					ConvertToNumber(source.PropertyType);
				}
				else if (source.PropertyType.GetType() == typeof(TextPropertyType) && PropertyType is NumericPropertyType)
				{
					// The token is treated as a Number so that type conversions are proper.
					source.ConvertToNumber(PropertyType);
				}
				else if (source.PropertyType.GetType() == typeof(TextPropertyType) && PropertyType is DateTimePropertyType)
				{
					// The token is treated as a DateTime so that type conversions are proper.
					source.ConvertToDate(PropertyType);
				}
			}

			if (Exception != null)
			{
				return;
			}

			try
			{
				// Only dates and numbers can be subtracted from; text cannot.
				if (PropertyType is DateTimePropertyType)
				{
					((DateTimePropertyType)PropertyType).Subtract(this, source);
				}
				else if (PropertyType is NumericPropertyType)
				{
					((NumericPropertyType)PropertyType).Subtract(this, source);
				}
				else
				{
					Exception = new InvalidOperationException(string.Format(
						"the value \"{0}\" can not be subtracted from \"{1}\"",
						source.Value.ToString(), Value.ToString()));
				}
			}
			catch (Exception ex)
			{
				Exception = ex;
			}
		}

		/// <summary>
		/// Implements the * operator
		/// </summary>
		public void Multiply(FormulaValue source)
		{
			if (source != null)
			{
				if (source.Exception != null)
				{
					Exception = source.Exception;
					return;
				}

				if (source.PropertyType is NumericPropertyType && PropertyType.GetType() == typeof(TextPropertyType))
				{
					// The token is treated as a Number so that type conversions are proper.
					ConvertToNumber(source.PropertyType);
				}
				else if (source.PropertyType.GetType() == typeof(TextPropertyType) && PropertyType is NumericPropertyType)
				{
					// The token is treated as a Number so that type conversions are proper.
					source.ConvertToNumber(PropertyType);
				}
			}

			if (Exception != null)
			{
				return;
			}

			try
			{
				// After conversion, multiplication accepts only a numeric left operand.
				if (this.PropertyType is NumericPropertyType)
				{
					((NumericPropertyType)PropertyType).Multiply(this, source);
				}
				else
				{
					Exception = new InvalidOperationException(string.Format(
						"the value \"{0}\" is not a number", Value.ToString()));
				}
			}
			catch (Exception ex)
			{
				Exception = ex;
			}
		}

		/// <summary>
		/// Implements the / operator
		/// </summary>
		public void Divide(FormulaValue source)
		{
			if (source != null)
			{
				if (source.Exception != null)
				{
					Exception = source.Exception;
					return;
				}

				if (source.PropertyType is NumericPropertyType && PropertyType.GetType() == typeof(TextPropertyType))
				{
					// The token is treated as a Number so that type conversions are proper.
					ConvertToNumber(source.PropertyType);
				}
				else if (source.PropertyType.GetType() == typeof(TextPropertyType) && PropertyType is NumericPropertyType)
				{
					// The token is treated as a Number so that type conversions are proper.
					source.ConvertToNumber(PropertyType);

				}
			}

			if (Exception != null)
			{
				return;
			}

			try
			{
				// Division, like multiplication, accepts only a numeric left operand.
				if (PropertyType is NumericPropertyType)
				{
					((NumericPropertyType)PropertyType).Divide(this, source);
				}
				else
				{
					Exception = new InvalidOperationException(string.Format(
						"the value \"{0}\" is not a number", Value.ToString()));
				}
			}
			catch (Exception ex)
			{
				Exception = ex;
			}
		}

		/// <summary>
		/// Implements the % operator
		/// </summary>
		public void Modulus(FormulaValue source)
		{
			if (source != null)
			{
				if (source.Exception != null)
				{
					Exception = source.Exception;
					return;
				}

				if (source.PropertyType is NumericPropertyType && PropertyType.GetType() == typeof(TextPropertyType))
				{
					// The token is treated as a Number so that type conversions are proper.
					ConvertToNumber(source.PropertyType);
				}
				else if (source.PropertyType.GetType() == typeof(TextPropertyType) && PropertyType is NumericPropertyType)
				{
					// The token is treated as a Number so that type conversions are proper.
					source.ConvertToNumber(PropertyType);

				}
			}

			if (Exception != null)
			{
				return;
			}

			try
			{
				// Modulus accepts only a numeric left operand as well.
				if (PropertyType is NumericPropertyType)
				{
					((NumericPropertyType)PropertyType).Modulus(this, source);
				}
				else
				{
					Exception = new InvalidOperationException(string.Format(
						"the value \"{0}\" is not a number", Value.ToString()));
				}
			}
			catch (Exception ex)
			{
				Exception = ex;
			}
		}

		/// <summary>
		/// Implements the > operator
		/// </summary>
		public void GreaterThan(FormulaValue source)
		{
			if (source.Exception != null)
			{
				Exception = source.Exception;
				return;
			}

			// Only this side is converted, and only when it is exactly text and the source is
			// numeric. A text source compared with a number is left as it is.
			if (source.PropertyType is NumericPropertyType && PropertyType.GetType() == typeof(TextPropertyType))
			{
				// The token is treated as a Number so that type conversions are proper.
				ConvertToNumber(source.PropertyType);
			}

			if (Exception != null)
			{
				return;
			}

			if (PropertyType is NumericPropertyType)
			{
				// Numeric ranges are compared by their upper bounds: [2,5] > [3,4] compares 5 with
				// 4 and is true.
				SetBoolean(MaxValue > source.MaxValue);
			}
			else if (PropertyType.GetType() == typeof(TextPropertyType))
			{
				// Text is compared with string.Compare, which is case-sensitive and culture-aware.
				SetBoolean(string.Compare(Value.ToString(), source.Value.ToString()) > 0);
			}
			else
			{
				Exception = new ArgumentException(
					"a test for greater than can not be performed on an operand of the resulting type");
			}
		}

		/// <summary>
		/// Implements the >= operator
		/// </summary>
		public void GreaterThanEquals(FormulaValue source)
		{
			if (source.Exception != null)
			{
				Exception = source.Exception;
				return;
			}

			if (source.PropertyType is NumericPropertyType && PropertyType.GetType() == typeof(TextPropertyType))
			{
				// The token is treated as a Number so that type conversions are proper.
				ConvertToNumber(source.PropertyType);
			}

			if (Exception != null)
			{
				return;
			}

			if (PropertyType is NumericPropertyType)
			{
				// Greater than or equals also compares the upper bounds.
				SetBoolean(MaxValue >= source.MaxValue);
			}
			else if (PropertyType.GetType() == typeof(TextPropertyType))
			{
				SetBoolean(string.Compare(Value.ToString(), source.Value.ToString()) >= 0);
			}
			else
			{
				Exception = new ArgumentException(
					"a test for greater than or equals can not be performed on an operand of the resulting type");
			}
		}

		/// <summary>
		/// Implements the &lt; operator
		/// </summary>
		public void LessThan(FormulaValue source)
		{
			if (source.Exception != null)
			{
				Exception = source.Exception;
				return;
			}

			if (source.PropertyType is NumericPropertyType && PropertyType.GetType() == typeof(TextPropertyType))
			{
				// The token is treated as a Number so that type conversions are proper.
				ConvertToNumber(source.PropertyType);
			}

			if (Exception != null)
			{
				return;
			}

			if (PropertyType is NumericPropertyType)
			{
				// Less than compares the lower bounds instead: [2,5] < [3,4] compares 2 with 3 and
				// is also true.
				SetBoolean(MinValue < source.MinValue);
			}
			else if (PropertyType.GetType() == typeof(TextPropertyType))
			{
				SetBoolean(string.Compare(Value.ToString(), source.Value.ToString()) < 0);
			}
			else
			{
				Exception = new ArgumentException(
					"a test for less than can not be performed on an operand of the resulting type");
			}
		}

		/// <summary>
		/// Implements the &lt;= operator
		/// </summary>
		public void LessThanEquals(FormulaValue source)
		{
			if (source.Exception != null)
			{
				Exception = source.Exception;
				return;
			}

			if (source.PropertyType is NumericPropertyType && PropertyType.GetType() == typeof(TextPropertyType))
			{
				// The token is treated as a Number so that type conversions are proper.
				ConvertToNumber(source.PropertyType);
			}

			if (Exception != null)
			{
				return;
			}

			if (PropertyType is NumericPropertyType)
			{
				// Less than or equals compares the upper bounds, like > and >=.
				SetBoolean(MaxValue <= source.MaxValue);
			}
			else if (PropertyType.GetType() == typeof(TextPropertyType))
			{
				SetBoolean(string.Compare(Value.ToString(), source.Value.ToString()) <= 0);
			}
			else
			{
				Exception = new ArgumentException(
					"a test for less than or equals can not be performed on an operand of the resulting type");
			}
		}

		/// <summary>
		/// Implements the &amp; operator
		/// </summary>
		public void Concatenate(FormulaValue source)
		{
			if (source.Exception != null)
			{
				Exception = source.Exception;
				return;
			}

			if (Exception != null)
			{
				return;
			}

			// Concatenation needs exact text on the left. The right side is turned into text
			// first, so a number 12 contributes 12 and a range from 2 to 5 contributes 2-5.
			if (PropertyType.GetType() == typeof(TextPropertyType))
			{
				// The current operand is treated as a String so that type conversions are proper.
				source.ConvertToString(PropertyType);

				SetString(NonNull.NonNullString(Value) + NonNull.NonNullString(source.Value));
			}
			else
			{
				Exception = new ArgumentException(
					"concatenation can not be performed on an operand of the resulting type");
			}
		}

		/// <summary>
		/// Implements the = operator
		/// </summary>
		public void Equals(FormulaValue source)
		{
			if (source.Exception != null)
			{
				Exception = source.Exception;
				return;
			}

			if (source.PropertyType is NumericPropertyType && PropertyType.GetType() == typeof(TextPropertyType))
			{
				// The token is treated as a Number so that type conversions are proper.
				ConvertToNumber(source.PropertyType);
			}

			if (Exception != null)
			{
				return;
			}

			if (PropertyType is NumericPropertyType)
			{
				// Numbers are equal only when both bounds match, so a range never equals a single
				// number inside it.
				SetBoolean(MinValue == source.MinValue && MaxValue == source.MaxValue);
			}
			else if (PropertyType.GetType() == typeof(TextPropertyType))
			{
				SetBoolean(string.Compare(Value.ToString(), source.Value.ToString()) == 0);
			}
			else if (PropertyType.GetType() == typeof(BooleanPropertyType))
			{
				// GetType here is that of the FormulaValue itself, so this test holds for every
				// source and ConvertToBoolean always runs. It returns at once for a source that is
				// already Boolean.
				if (source.GetType() != typeof(BooleanPropertyType))
				{
					// The token is treated as a Boolean so that type conversions are proper.
					source.ConvertToBoolean(PropertyType);
				}
				SetBoolean(BooleanValue == source.BooleanValue);
			}
			else
			{
				Exception = new ArgumentException(
					"a test for equality can not be performed on an operand of the resulting type");
			}
		}

		/// <summary>
		/// Implements the != operator
		/// </summary>
		public void NotEquals(FormulaValue source)
		{
			if (source.Exception != null)
			{
				Exception = source.Exception;
				return;
			}

			if (source.PropertyType is NumericPropertyType && PropertyType.GetType() == typeof(TextPropertyType))
			{
				// The token is treated as a Number so that type conversions are proper.
				ConvertToNumber(source.PropertyType);
			}

			if (Exception != null)
			{
				return;
			}

			if (PropertyType is NumericPropertyType)
			{
				// Numbers differ when either bound differs.
				SetBoolean(MinValue != source.MinValue || !(MaxValue == source.MaxValue));
			}
			else if (PropertyType.GetType() == typeof(TextPropertyType))
			{
				SetBoolean(!(string.Compare(Value.ToString(), source.Value.ToString()) == 0));
			}
			else if (PropertyType.GetType() == typeof(BooleanPropertyType))
			{
				// As in Equals, ConvertToBoolean runs for every source and returns at once when
				// the source is already Boolean.
				if (source.GetType() != typeof(BooleanPropertyType))
				{
					// The token is treated as a Boolean so that type conversions are proper.
					source.ConvertToBoolean(PropertyType);
				}
				SetBoolean(!(BooleanValue == source.BooleanValue));
			}
			else
			{
				Exception = new ArgumentException(
					"a test for inequality can not be performed on an operand of the resulting type");
			}
		}

		/// <summary>
		/// Implements the AND operator
		/// </summary>
		public void BooleanAnd(FormulaValue source)
		{
			// An error already on the left side wins over one on the right.
			if (Exception != null)
			{
				return;
			}

			if (source.Exception != null)
			{
				Exception = source.Exception;
				return;
			}

			if (PropertyType is BooleanPropertyType)
			{
				// The right side is turned into a Boolean, either from XML text or from a nonzero
				// lower bound, before the two sides are combined.
				source.ConvertToBoolean(PropertyType);

				SetBoolean(BooleanValue && source.BooleanValue);
			}
			else
			{
				Exception = new InvalidOperationException(
					"a test for boolean And can not be performed on an operand of the resulting type");
			}
		}

		/// <summary>
		/// Implements the Or operator
		/// </summary>
		public void BooleanOr(FormulaValue source)
		{
			if (Exception != null)
			{
				return;
			}

			if (source.Exception != null)
			{
				Exception = source.Exception;
				return;
			}

			if (PropertyType is BooleanPropertyType)
			{
				// Or converts the right side the same way as And.
				source.ConvertToBoolean(PropertyType);

				SetBoolean(BooleanValue || source.BooleanValue);
			}
			else
			{
				Exception = new InvalidOperationException(
					"a test for boolean Or can not be performed on an operand of the resulting type");
			}
		}

		/// <summary>
		/// Implements the XOr operator
		/// </summary>
		public void BooleanXOr(FormulaValue source)
		{
			if (Exception != null)
			{
				return;
			}

			if (source.Exception != null)
			{
				Exception = source.Exception;
				return;
			}

			if (PropertyType is BooleanPropertyType)
			{
				// XOr converts the right side the same way before combining the two with exclusive
				// or.
				source.ConvertToBoolean(PropertyType);

				SetBoolean(BooleanValue ^ source.BooleanValue);
			}
			else
			{
				Exception = new InvalidOperationException(
					"a test for boolean XOr can not be performed on an operand of the resulting type");
			}
		}

		public void SetNumber(double minValue, double maxValue)
		{
			// Each setter replaces the property type with a new instance, so the value's kind
			// follows the last setter called. A single number passes the same value as both
			// bounds.
			this.SetPropertyType(new NumericPropertyType());
			MinValue = minValue;
			MaxValue = maxValue;
		}

		public void SetNumber()
		{
			this.SetPropertyType(new NumericPropertyType());
			// The no-argument form gives a numeric type with a cleared value.
			Clear();
		}
		
		public void SetBoolean(bool newValue)
		{
			this.SetPropertyType(new BooleanPropertyType());
			this.Value = newValue;
		}
		
		public void SetDate()
		{
			this.SetPropertyType(new DateTimePropertyType());
			// Gives a date type with a cleared value.
			this.Clear();
		}
		
		public void SetString(string newValue)
		{
			this.SetPropertyType(new TextPropertyType());
			this.Value = newValue;
		}

		public void SetString()
		{
			// Gives a text type with a cleared value.
			this.SetPropertyType(new TextPropertyType());
			this.Clear();
		}
	}
}
