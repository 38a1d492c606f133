/*
 * Lets XML commands act on a DataGridViewCell. Execute handles "select" itself and passes every
 * other element name to the base class, and AppendDescription adds a matching "select" command
 * entry after the base description.
 */
using System.Windows.Forms;
using System.Xml;

namespace LanveTec.ENController.UI
{
	/// <summary>
	/// Summary description for DataGridViewCellController.
	/// </summary>

	class DataGridViewCellController : ObjectController
	{
		public DataGridViewCellController(Controller controller, DataGridViewCell dataGridViewCell) : base(controller, dataGridViewCell)
		{

		} // end constructor

		public override void Execute(XmlElement e)
		{
			switch(e.Name)
			{
				case "select":
				{
					DataGridViewCell c = (DataGridViewCell)this.Target;
					// The owning grid is focused before CurrentCell is set, so the chosen cell
					// becomes the active cell of a focused grid.
					c.DataGridView.Select();
					c.DataGridView.CurrentCell = c;
					return;
				}
			} // end switch statement
			// Reached only when the element name is not "select".
			base.Execute(e);
		} // end Execute method

		public override void AppendDescription(System.Xml.XmlElement describeElement)
		{
			base.AppendDescription(describeElement);
			XmlDocument ownerDoc = describeElement.OwnerDocument;

			XmlElement commandElement;
			// AppendChild returns the node it appended, so the cast yields the new command
			// element, ready for its attributes.
			commandElement = (XmlElement)describeElement.AppendChild(ownerDoc.CreateElement("command"));
			commandElement.SetAttribute("name","select");
			commandElement.SetAttribute("description","Selects the current DataGridViewCell object.");

		} // end AppendDescription method
	} // end DataGridViewCellController class
} // end namespace
