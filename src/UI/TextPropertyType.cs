/*
 * Handles grid cells holding text. AppendValue writes the cell value through NonNull.NonNullString
 * into a "value" attribute. UpdateCellValue stores any incoming value as its ToString text. Add
 * appends an operand's text to the cell's current text.
 */
using System;
using System.Text;
using System.Xml;

namespace LanveTec.ENController.UI
{
	class TextPropertyType : IPropertyType
	{
		public virtual void AppendValue(XmlElement resultNode, GridValue gridCell)
		{
			resultNode.SetAttribute("value", NonNull.NonNullString(gridCell.Value));
		}

		/// <summary>
		/// A ValueController is unwrapped to its Target first, so a wrapped GridValue reaches the
		/// GridValue branch. A missing or null source value clears the cell instead of storing
		/// empty text.
		/// </summary>
		public virtual void UpdateCellValue(GridValue gridCell, object newValue)
		{
			if (newValue is ValueController)
				newValue = ((ValueController)newValue).Target;

			if (newValue is GridValue)
			{
				GridValue gridValue = (GridValue)newValue;

				if (!gridValue.HasValue || gridValue.Value == null)
					gridCell.Clear();
				else
					gridCell.Value = gridValue.Value.ToString();
				return;
			}
			if (newValue == null)
			{
				gridCell.Clear();
				return;
			}
			gridCell.Value = newValue.ToString();
		}

		/// <summary>
		/// Only cells whose PropertyType is this exact instance are accepted.
		/// </summary>
		public void Add(GridValue gridCell, object operand)
		{
			if (gridCell.PropertyType != this)
				throw new System.ArgumentException("the specified grid cell's property type does not match this property type");

			if (operand is GridValue)
			{
				GridValue operandGridValue = (GridValue)operand;
				// A numeric grid value is appended as its min and max, each formatted by
				// NumericPropertyType.Convert and joined by '-'. A text grid value appends its
				// text. Other property types throw.
				if (operandGridValue.PropertyType is NumericPropertyType)
					gridCell.Value = NonNull.NonNullString(gridCell.Value) + NumericPropertyType.Convert(operandGridValue.MinValue) + "-" + NumericPropertyType.Convert(operandGridValue.MaxValue);
				else if (operandGridValue.PropertyType is TextPropertyType)
					gridCell.Value = NonNull.NonNullString(gridCell.Value) + NonNull.NonNullString(operandGridValue.Value);
				else
					throw new System.InvalidOperationException(string.Format("the grid value of type \"{0}\" can not be added to a string", operandGridValue.PropertyType.GetType().Name));
				return;
			}

			// A plain double appends its ToString text; operands of any other type throw
			// InvalidOperationException.
			if (operand is double)
				gridCell.Value = NonNull.NonNullString(gridCell.Value) + operand.ToString();
			else
				throw new System.InvalidOperationException(string.Format("the value of type \"{0}\" can not be added to a string", operand.GetType().Name));
		}
	}
}
