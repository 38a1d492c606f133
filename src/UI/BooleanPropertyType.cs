/*
 * Converts boolean grid cells to and from XML. AppendValue writes the cell as an XML Schema
 * boolean in a "value" attribute. UpdateCellValue accepts a wrapped controller, another grid
 * value, a bool or text, and stores it on the cell.
 */
using System.Xml;
using LanveTec.ENController.Utilities;

namespace LanveTec.ENController.UI
{
	class BooleanPropertyType : IPropertyType
	{
		public void AppendValue(XmlElement resultNode, GridValue gridCell)
		{
			if (gridCell.Value == null)
			{
				// A null cell is reported as false rather than left out, so the attribute is
				// written in both branches.
				resultNode.SetAttribute("value", XmlConvert.ToString(false));
				return;
			}
			resultNode.SetAttribute("value", XmlConvert.ToString(gridCell.BooleanValue));
		}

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
					gridCell.BooleanValue = gridValue.BooleanValue;
				return;
			}
			if (newValue == null)
			{
				gridCell.Clear();
				return;
			}
			if (newValue is bool)
				gridCell.BooleanValue = (bool)newValue;
			else
				gridCell.BooleanValue = XmlUtils.XmlBoolean(newValue.ToString());
		}
	}
}
