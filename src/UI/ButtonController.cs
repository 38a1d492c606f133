/*
 * Lets XML commands drive a Windows Forms Button. The invoke command clicks it, and every other
 * command goes to the base control controller. The description lists invoke after the entries the
 * base controller adds.
 */
using System.Xml;
using System.Windows.Forms;
using LanveTec.ENController.Utilities;

namespace LanveTec.ENController.UI
{
	/// <summary>
	/// A controller for a .NET Button.
	/// </summary>
	internal class ButtonController : ControlController
	{
		public ButtonController(Controller controller, Button button)
			: base(controller, button)
		{
		}

		override public void Execute(XmlElement commandElement)
		{
			switch (commandElement.LocalName)
			{
				case "invoke":
					{
						((Button)Target).PerformClick();
						break;
					}
				default:
					{
						base.Execute(commandElement);
						break;
					}
			}
		}

		public override void AppendDescription(XmlElement describeElement)
		{
			base.AppendDescription(describeElement);

			XmlDocument controllerDescription = describeElement.OwnerDocument;
			// The new command element is created in the document that owns the description, so it
			// can be appended there.
			XmlElement command = (XmlElement)describeElement.AppendChild(
				controllerDescription.CreateElement("command"));
			command.SetAttribute("name", "invoke");
			command.SetAttribute("description", "Performs a click on the current button.");
		}
	}
}
