/*
 * Controls a menu item and walks down its submenus. Execute clicks the item on "invoke". Resolve
 * turns the first path step into either a property controller or a controller for a matching
 * drop-down menu item, then recurses with the remaining steps. AppendDescription lists each
 * drop-down item's name and text, plus the invoke command.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace LanveTec.ENController.UI
{
	/// <summary>
	/// Summary description for ToolStripMenuItemController.
	/// </summary>
	internal class ToolStripMenuItemController : ObjectController
	{
		internal ToolStripMenuItemController(Controller controller, ToolStripMenuItem toolStripMenuItem)
			: base(controller, toolStripMenuItem) { }

		public override void Execute(XmlElement commandElement)
		{
			switch (commandElement.LocalName)
			{
				case "invoke":
					((ToolStripMenuItem)Target).PerformClick();
					break;
				default:
					base.Execute(commandElement);
					break;
			}
		}
		public override ObjectController Resolve(string path)
		{
			string[] pathComponents = SplitFirstNode(path);
			ObjectController controlController;
			// A step accepted by TryGetPropertyController takes priority over a drop-down item
			// with the same name.
			if (base.TryGetPropertyController(pathComponents[0], out controlController))
			{
				if (pathComponents.Length == 1)
					return controlController;
				else
					return controlController.Resolve(pathComponents[1]);
			}

			ToolStripItem toolStripItem = null;
			// Matching is case-insensitive on either Name or Text, and the first match in
			// DropDownItems order wins. For example, "file" finds an item whose Text is "File".
			foreach (ToolStripItem item in ((ToolStripMenuItem)Target).DropDownItems)
				if ((item.Name.ToLower() == pathComponents[0].ToLower()) || (item.Text.ToLower() == pathComponents[0].ToLower()))
				{
					toolStripItem = item;
					break;
				}

			// Failures here throw InvalidOperationException rather than ResolveException.
			if (toolStripItem == null)
				throw new System.InvalidOperationException(string.Format("the name \"{0}\" is not recognized as a tool strip item in a menu strip", pathComponents[0]));

			// Only nested ToolStripMenuItems can be resolved; a matching item of any other kind
			// throws. A new controller is created on every call.
			if (toolStripItem is ToolStripMenuItem)
				controlController = new ToolStripMenuItemController(Controller, (ToolStripMenuItem)toolStripItem);
			else
				throw new System.InvalidOperationException(string.Format("the type of the control \"{0}\" is not recognized ({1})", pathComponents[0], toolStripItem.GetType().FullName));

			if (pathComponents.Length == 1)
				return controlController;
			else
				return controlController.Resolve(pathComponents[1]);
		}
		public override void AppendDescription(XmlElement describeElement)
		{
			base.AppendDescription(describeElement);
			XmlDocument document = describeElement.OwnerDocument;

			XmlElement element;
			XmlElement command;

			// Items are described by name and text, the two values that Resolve matches against.
			foreach (ToolStripItem item in ((ToolStripMenuItem)Target).DropDownItems)
			{
				element = document.CreateElement("element");
				element.SetAttribute("name", item.Name);
				element.SetAttribute("text", item.Text);
				describeElement.AppendChild(element);
			}

			command = (XmlElement)describeElement.AppendChild(document.CreateElement("command"));
			command.SetAttribute("name", "invoke");
			command.SetAttribute("description", "Performs a click on the current tool strip menu item.");
		}
	}
}
