/*
 * Maps selection commands onto RadioButton.Checked. addToSelection and select both check the
 * button, removeFromSelection unchecks it, and any other element name goes to the base
 * ControlController. AppendDescription adds a Boolean "Selected" property entry and the three
 * commands after the base description.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace LanveTec.ENController.UI
{
	/// <summary>
	/// Summary description for RadioButtonController.
	/// </summary>
	class RadioButtonController : ControlController
	{
		public RadioButtonController(Controller controller, RadioButton radioButton) : base(controller,radioButton)
		{
		}
		
		public override void Execute(XmlElement e)
		{
			switch(e.Name)
			{
				// Behaves the same as "select" below, because a radio button has no separate
				// multi-selection state.
				case "addToSelection":
				{
					((RadioButton)this.Target).Checked = true;
					return;
				}

				case "removeFromSelection":
				{
					((RadioButton)this.Target).Checked = false;
					return;
				}

				case "select":
				{
					((RadioButton)this.Target).Checked = true;
					return;
				}
			}

			// Reached only for names other than the three selection commands.
			base.Execute(e);
		}

		public override void AppendDescription(XmlElement describeElement)
		{
			base.AppendDescription(describeElement);
			XmlDocument ownerDoc = describeElement.OwnerDocument;

			// The "Selected" property appears only in the description; Execute itself sets
			// Checked.
			XmlElement propertyElement = ownerDoc.CreateElement("property");
			propertyElement.SetAttribute("name","Selected");
			propertyElement.SetAttribute("type","Boolean");
			describeElement.AppendChild(propertyElement);

			XmlElement commandElement;
			commandElement = (XmlElement)describeElement.AppendChild(ownerDoc.CreateElement("command"));
			commandElement.SetAttribute("name","addToSelection");
			commandElement.SetAttribute("description","Adds the current object to the set of selected objects.");

			commandElement = (XmlElement)describeElement.AppendChild(ownerDoc.CreateElement("command"));
			commandElement.SetAttribute("name","removeFromSelection");
			commandElement.SetAttribute("description","Removes the current object from the set of selected objects.");

			commandElement = (XmlElement)describeElement.AppendChild(ownerDoc.CreateElement("command"));
			commandElement.SetAttribute("name","select");
			commandElement.SetAttribute("description","Selects the current object.");
		}
	
	} // end RadioButtonController class
} // end namespace
