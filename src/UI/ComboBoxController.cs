/*
 * Adds a "select" command to the combo box controller. The command element either carries a
 * zero-based "index" attribute or gives the item's text as its inner text. AppendDescription
 * advertises the command and its optional attribute, and all other commands go to the base
 * controller.
 */
using System.Windows.Forms;
using System.Xml;
using LanveTec.ENController;

namespace LanveTec.ENController.UI
{
	/// <summary>
	/// Summary description for ComboBoxController.
	/// </summary>
	internal class ComboBoxController : ControlController
	{
		public ComboBoxController(Controller controller, ComboBox comboBox)
			: base(controller, comboBox)
		{
		}

		public override void Execute(XmlElement commandElement)
		{
			switch (commandElement.LocalName)
			{
				case "select":
					// The index attribute takes priority over the inner text; int.Parse throws on
					// text that is not an integer.
					if (commandElement.HasAttribute("index"))
						((ComboBox)Target).SelectedIndex = int.Parse(commandElement.GetAttribute("index"));
					else
					{
						// Without an index, the first item whose ToString equals the element's
						// inner text exactly is selected. If no item matches, the selection is
						// left as it was.
						foreach (object item in ((ComboBox)Target).Items)
						{
							if (item.ToString() == commandElement.InnerText)
							{
								((ComboBox)Target).SelectedItem = item;
								break;
							}
						}
					}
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
			command.SetAttribute("name", "select");
			command.SetAttribute("description", "Selects the specified combo box item, either by index or by text.");

			XmlElement attribute = (XmlElement)command.AppendChild(document.CreateElement("attribute"));
			attribute.SetAttribute("name", "index");
			attribute.SetAttribute("description", "The optional zero based index for the item to be selected.");
		}
	}
}
