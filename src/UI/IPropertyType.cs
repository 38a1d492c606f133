/*
 * Writes a grid value into XML and updates a cell from a new value.
 */
using System.Xml;

namespace LanveTec.ENController.UI
{
    internal interface IPropertyType
    {
        void AppendValue(XmlElement resultNode, GridValue gridValue);
        void UpdateCellValue(GridValue gridValue, object newValue);
    }
}
