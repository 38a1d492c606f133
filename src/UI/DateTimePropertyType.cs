/*
 * Inherits all value output and cell updating from TextPropertyType. Its one added member,
 * Subtract, throws NotSupportedException on every call.
 */
using System;
using System.Xml.XPath;

namespace LanveTec.ENController.UI
{
	/// <summary>
	/// Summary description for DateTimePropertyType.
	/// </summary>
	internal class DateTimePropertyType : TextPropertyType
	{
		internal void Subtract(FormulaValue formulaValue, FormulaValue source)
		{
			throw new System.NotSupportedException("The method or operation is not implemented.");
		}
	}
}
