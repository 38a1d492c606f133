/*
 * Drives a range of characters inside a text box from script commands: Execute handles select and
 * addToSelection itself and passes every other command to the base controller, Text reports the
 * range's text, and AppendDescription lists the two added commands after the base ones.
 */
using System.Xml;

using LanveTec.ENController.Provider;

namespace LanveTec.ENController.UI
{
	/// <summary>
	/// A controller for a range of characters within the text of a text box.
	/// </summary>
	internal class TextBoxRangeController : ObjectController
	{
		public TextBoxRangeController(Controller controller, TextBoxRange textBoxRange)
			: base(controller, textBoxRange)
		{
		}

		/// <summary>
		/// The casts rely on Target holding the TextBoxRange given to the constructor.
		/// </summary>
		public override void Execute(XmlElement commandElement)
		{
			switch (commandElement.LocalName)
			{
				case "select":
					((TextBoxRange)Target).Select();
					break;
				case "addToSelection":
					((TextBoxRange)Target).AddToSelection();
					break;
				default:
					base.Execute(commandElement);
					break;
			}
		}

		public override string Text
		{
			get { return ((TextBoxRange)Target).GetText(-1); }
		}

		public override void AppendDescription(XmlElement describeElement)
		{
			// Calling the base first puts its entries ahead of the two commands added here.
			base.AppendDescription(describeElement);

			XmlDocument document = describeElement.OwnerDocument;
			XmlElement command;

			command = (XmlElement)describeElement.AppendChild(document.CreateElement("command"));
			command.SetAttribute("name", "select");
			command.SetAttribute("description", "Selects the text of the current range.");

			command = (XmlElement)describeElement.AppendChild(document.CreateElement("command"));
			command.SetAttribute("name", "addToSelection");
			command.SetAttribute("description", "Extends the selection of the text box so that it includes the current range.");
		}
	}
}
