/*
 * Treats a grid cell's numeric value as a range held in MinValue and MaxValue. It writes those
 * bounds into XML results, and it sets them from another grid value or from a string parsed as a
 * range. Its formula operators update the cell's bounds in place. Each operator accepts another
 * numeric grid value, a double, or anything whose ToString parses as a double, and it sets Value
 * to null once the bounds change. Convert formats a double in fixed-point notation so that no
 * exponent appears.
 */
using System;
using System.Xml;
using System.Globalization;

namespace LanveTec.ENController.UI
{
	/// <summary>
	/// specify that a user interface element may have values that are range-limited numbers
	/// </summary>
	class NumericPropertyType : TextPropertyType
	{
		/// <summary>
		/// convert a double-precision floating point number to a string without e - notation
		/// </summary>
		internal static string Convert(double d)
		{
			// The "f30" format writes fixed-point digits in the current culture, so the loop then
			// walks back over the trailing zeros: 2.5 stops at the '5' and gives "2.5", while 3.0
			// stops at the separator, which is dropped, giving "3".
			string s = d.ToString("f30");
			int length;
			// remove string end of zeros
			for (length = s.Length - 1; length > 1; length--)
			{
				if (s.Substring(length, 1) != "0")
					break;
			}
			if (s.Substring(length, 1) == NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)
				return s.Substring(0, length);
			else
				return s.Substring(0, length + 1);
		}
		#region TextPropertyType Members

		/// <summary>
		/// copy the current value of a grid cell to an XML result node
		/// </summary>
		/// <remarks>GUI: this function adds the maxValue and minValue attributes</remarks>
		public override void AppendValue(XmlElement resultNode, GridValue gridCell)
		{
			base.AppendValue(resultNode, gridCell);
			// The bounds are written with the invariant culture, so the XML always uses '.'
			// whatever the user's locale.
			resultNode.SetAttribute("minValue", gridCell.MinValue.ToString(NumberFormatInfo.InvariantInfo));
			resultNode.SetAttribute("maxValue", gridCell.MaxValue.ToString(NumberFormatInfo.InvariantInfo));
		}

		/// <summary>
		/// set the current value stored in a grid cell object to a new value
		/// </summary>
		/// <remarks>GUI: this function accepts another grid value, or a string which is parsed as a number range</remarks>
		public override void UpdateCellValue(GridValue gridCell, object newValue)
		{
			// A ValueController is unwrapped to the object it holds before the checks below.
			if (newValue is ValueController)
				newValue = ((ValueController)newValue).Target;

			// Null or an empty string clears the cell instead of setting zero bounds.
			if (newValue == null || (newValue is string && ((string)newValue).Length == 0))
			{
				gridCell.Clear();
				return;
			}

			if (newValue is GridValue)
			{
				// A source grid value with no value clears this cell as well.
				if (((GridValue)newValue).HasValue == false)
				{
					gridCell.Clear();
					return;
				}

				gridCell.MinValue = ((GridValue)newValue).MinValue;
				gridCell.MaxValue = ((GridValue)newValue).MaxValue;
				// copy string in case grid cell is enumeration (which requires string)
				gridCell.Value = ((GridValue)newValue).Value;
				return;
			}

			double minV, maxV;
			// When the text parses as a range, its bounds are used; otherwise both bounds drop to
			// 0. In both cases the original text is kept as Value.
			if (RangeConvert.TryParse(newValue.ToString(), out minV, out maxV))
			{
				gridCell.MinValue = minV;
				gridCell.MaxValue = maxV;
				gridCell.Value = newValue.ToString();
			}
			else
			{
				gridCell.MinValue = 0.0;
				gridCell.MaxValue = 0.0;
				gridCell.Value = newValue.ToString();
			}
		}

		#endregion
		/// <summary>
		/// implement the " + " operator for formulas
		/// </summary>
		public void Add(GridValue gridCell, object operand)
		{
			// The cell's property type must be this very instance, not just another
			// NumericPropertyType.
			if (gridCell.PropertyType != this)
				throw new ArgumentException("the specified grid cell's property type does not match this property type");

			double dVal;

			if (operand is GridValue)
			{
				GridValue gv = (GridValue)operand;
				if (gv.PropertyType is NumericPropertyType)
				{
					gridCell.Value = null;
					// Interval addition adds the bounds pairwise: [1,2] + [10,20] gives [11,22].
					gridCell.MinValue += gv.MinValue;
					gridCell.MaxValue += gv.MaxValue;
				}
				else
					throw new InvalidOperationException(
						string.Format("the grid value of type \"{0}\" can not be added to a number", gv.PropertyType.GetType().Name));

				return;
			}
			else if (operand is double)
			{
				gridCell.Value = null;
				gridCell.MinValue += (double)operand;
				gridCell.MaxValue += (double)operand;
			}
			else if (double.TryParse(operand.ToString(), out dVal))
			{
				gridCell.Value = null;
				gridCell.MinValue += dVal;
				gridCell.MaxValue += dVal;
			}
			else
				throw new InvalidOperationException(
						string.Format("the value of type \"{0}\" can not be added to a number", operand.GetType().Name));
		}

		/// <summary>
		/// implement the " - " operator for formulas
		/// </summary>
		public void Subtract(GridValue gridCell, object operand)
		{
			if (gridCell.PropertyType != this)
				throw new ArgumentException("the specified grid cell's property type does not match this property type");

			double dVal;

			if (operand is GridValue)
			{
				GridValue gv = (GridValue)operand;
				if (gv.PropertyType is NumericPropertyType)
				{
					gridCell.Value = null;
					// Bounds are subtracted crosswise to get the widest result: [10,20] - [1,2]
					// gives [8,19].
					gridCell.MinValue -= gv.MaxValue;
					gridCell.MaxValue -= gv.MinValue;
				}
				else
					throw new InvalidOperationException(
						string.Format("the grid value of type \"{0}\" can not be added to a number", gv.PropertyType.GetType().Name));

				return;
			}
			else if (operand is double)
			{
				gridCell.Value = null;
				gridCell.MinValue -= (double)operand;
				gridCell.MaxValue -= (double)operand;
			}
			else if (double.TryParse(operand.ToString(), out dVal))
			{
				gridCell.Value = null;
				gridCell.MinValue -= dVal;
				gridCell.MaxValue -= dVal;
			}
			else
				throw new InvalidOperationException(
						string.Format("the value of type \"{0}\" can not be subtracted from a number", operand.GetType().Name));
		}

		/// <summary>
		/// implement the " * " operator for formulas
		/// </summary>
		public void Multiply(GridValue gridCell, object operand)
		{
			if (gridCell.PropertyType != this)
				throw new ArgumentException("the specified grid cell's property type does not match this property type");

			double dVal;

			if (operand is GridValue)
			{
				GridValue gv = (GridValue)operand;
				if (gv.PropertyType is NumericPropertyType)
				{
					gridCell.Value = null;
					// All four corner products are taken because a negative bound can swap the
					// order: [-2,3] * [4,5] gives -8, -10, 12 and 15, so the range becomes
					// [-10,15].
					double[] bounds = { gridCell.MinValue * gv.MinValue, gridCell.MinValue * gv.MaxValue, gridCell.MaxValue * gv.MinValue, gridCell.MaxValue * gv.MaxValue };
					gridCell.MinValue = Math.Min(Math.Min(bounds[0], bounds[1]), Math.Min(bounds[2], bounds[3]));
					gridCell.MaxValue = Math.Max(Math.Max(bounds[0], bounds[1]), Math.Max(bounds[2], bounds[3]));
				}
				else
					throw new InvalidOperationException(
						string.Format("the grid value of type \"{0}\" can not be added to a number", gv.PropertyType.GetType().Name));

				return;
			}
			else if (operand is double)
			{
				gridCell.Value = null;
				// A plain number multiplies each bound on its own.
				gridCell.MinValue *= (double)operand;
				gridCell.MaxValue *= (double)operand;
			}
			else if (double.TryParse(operand.ToString(), out dVal))
			{
				gridCell.Value = null;
				gridCell.MinValue *= dVal;
				gridCell.MaxValue *= dVal;
			}
			else
				throw new InvalidOperationException(
						string.Format("the value of type \"{0}\" can not be subtracted from a number", operand.GetType().Name));
		}

		/// <summary>
		/// implement the " / " operator for formulas
		/// </summary>
		public void Divide(GridValue gridCell, object operand)
		{
			if (gridCell.PropertyType != this)
				throw new ArgumentException("the specified grid cell's property type does not match this property type");

			double dVal;

			if (operand is GridValue)
			{
				GridValue gv = (GridValue)operand;
				if (gv.PropertyType is NumericPropertyType)
				{
					gridCell.Value = null;
					// The same four-corner rule applies to division: [4,8] / [1,2] gives 4, 2, 8
					// and 4, so the range becomes [2,8].
					double[] bounds = { gridCell.MinValue / gv.MinValue, gridCell.MinValue / gv.MaxValue, gridCell.MaxValue / gv.MinValue, gridCell.MaxValue / gv.MaxValue };
					gridCell.MinValue = Math.Min(Math.Min(bounds[0], bounds[1]), Math.Min(bounds[2], bounds[3]));
					gridCell.MaxValue = Math.Max(Math.Max(bounds[0], bounds[1]), Math.Max(bounds[2], bounds[3]));
				}
				else
					throw new InvalidOperationException(
						string.Format("the grid value of type \"{0}\" can not be added to a number", gv.PropertyType.GetType().Name));

				return;
			}
			else if (operand is double)
			{
				gridCell.Value = null;
				// A plain number divides each bound on its own.
				gridCell.MinValue /= (double)operand;
				gridCell.MaxValue /= (double)operand;
			}
			else if (double.TryParse(operand.ToString(), out dVal))
			{
				gridCell.Value = null;
				gridCell.MinValue /= dVal;
				gridCell.MaxValue /= dVal;
			}
			else
				throw new InvalidOperationException(
						string.Format("the value of type \"{0}\" can not be subtracted from a number", operand.GetType().Name));
		}

		/// <summary>
		/// implement the " % " operator for formulas
		/// </summary>
		public void Modulus(GridValue gridCell, object operand)
		{
			if (gridCell.PropertyType != this)
				throw new ArgumentException("the specified grid cell's property type does not match this property type");

			double dVal;

			if (operand is GridValue)
			{
				GridValue gv = (GridValue)operand;
				if (gv.PropertyType is NumericPropertyType)
				{
					gridCell.Value = null;
					// The remainder is taken bound by bound, and C# keeps the sign of the
					// dividend: [7,9] % [4,5] gives [3,4].
					gridCell.MinValue %= gv.MinValue;
					gridCell.MaxValue %= gv.MaxValue;
				}
				else
					throw new InvalidOperationException(
						string.Format("the grid value of type \"{0}\" can not be added to a number", gv.PropertyType.GetType().Name));

				return;
			}
			else if (operand is double)
			{
				gridCell.Value = null;
				// Each bound takes its remainder by the same number: [5,7] % 4 gives [1,3].
				gridCell.MinValue %= (double)operand;
				gridCell.MaxValue %= (double)operand;
			}
			else if (double.TryParse(operand.ToString(), out dVal))
			{
				gridCell.Value = null;
				gridCell.MinValue %= dVal;
				gridCell.MaxValue %= dVal;
			}
			else
				throw new InvalidOperationException(
						string.Format("the value of type \"{0}\" can not be subtracted from a number", operand.GetType().Name));
		}
	}
}
