/*
 * Lets XML commands click a ToolStripButton. Execute maps "invoke" to PerformClick and passes
 * other command names to the base ObjectController. AppendDescription adds the invoke command
 * after the base description.
 */
using System.Windows.Forms;
using System.Xml;

namespace LanveTec.ENController.UI
{
	/// <summary>
	/// Summary description for ToolStripButtonController.
	/// </summary>
	internal class ToolStripButtonController : ObjectController
	{
		internal ToolStripButtonController(Controller controller, ToolStripButton toolStripButton)
			: base(controller, toolStripButton) { }

		public override void Execute(XmlElement commandElement)
		{
			switch (commandElement.LocalName)
			{
				case "invoke":
					((ToolStripButton)Target).PerformClick();
					break;
				default:
					base.Execute(commandElement);
					break;
			}
		}
		public override void AppendDescription(XmlElement describeElement)
		{
			base.AppendDescription(describeElement);

			XmlDocument document = describeElement.OwnerDocument;
			XmlElement command;

			command = (XmlElement)describeElement.AppendChild(document.CreateElement("command"));
			command.SetAttribute("name", "invoke");
			command.SetAttribute("description", "Performs a click on the current button.");
		}
	}
}
