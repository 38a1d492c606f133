/*
 * Adds a "toggle" command to the generic control controller. Execute steps the check box to its
 * next state and passes other command names to the base class. AppendDescription advertises the
 * command after the base description.
 */
using System.Windows.Forms;
using System.Xml;
using LanveTec.ENController;

namespace LanveTec.ENController.UI
{
	/// <summary>
	/// Summary description for CheckBoxController.
	/// </summary>
	internal class CheckBoxController : ControlController
	{
		public CheckBoxController(Controller controller, CheckBox checkBox) : base(controller, checkBox) { }

		public override void Execute(XmlElement commandElement)
		{
			switch (commandElement.LocalName)
			{
				case "toggle":
					CheckBox checkBox = (CheckBox)Target;
					// The cycle is Checked to Unchecked, then Unchecked to Indeterminate only when
					// ThreeState is set (otherwise straight to Checked), then Indeterminate to
					// Checked. For example, an Unchecked two-state box becomes Checked.
					switch (checkBox.CheckState)
					{
						case CheckState.Checked:
							checkBox.CheckState = CheckState.Unchecked;
							break;
						case CheckState.Unchecked:
							if (checkBox.ThreeState)
								checkBox.CheckState = CheckState.Indeterminate;
							else
								checkBox.CheckState = CheckState.Checked;
							break;
						case CheckState.Indeterminate:
							checkBox.CheckState = CheckState.Checked;
							break;
					}
					break;
				default:
					// Command names not handled here are left to the base controller.
					base.Execute(commandElement);
					break;
			}
		}

		public override void AppendDescription(XmlElement describeElement)
		{
			// The base description is written first, so the toggle command element follows
			// whatever the base class appends.
			base.AppendDescription(describeElement);

			XmlDocument document = describeElement.OwnerDocument;
			XmlElement command;

			command = (XmlElement)describeElement.AppendChild(document.CreateElement("command"));
			command.SetAttribute("name", "toggle");
			command.SetAttribute("description", "Toggles the state of the current check box.");
		}
	}
}
