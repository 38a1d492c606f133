/*
 * Lets a script drive a MenuStrip by path: the "menu" command resolves its path attribute against
 * the top-level menu items and runs the resulting controller with the same element. Resolution
 * matches the first node by name or text, wraps the match in a ToolStripMenuItemController and
 * lets that resolve any remaining nodes.
 */
using System;
using System.Windows.Forms;
using System.Xml;

using LanveTec.ENController.Utilities;

namespace LanveTec.ENController.UI
{
	internal class MenuStripController : ObjectController
	{
		public MenuStripController(Controller controller, MenuStrip menuStrip)
			: base(controller, menuStrip)
		{
		}

		public override void Execute(XmlElement e)
		{
			switch (e.Name)
			{
				case "menu":
					// Without a path nothing can be resolved, so a missing attribute is rejected
					// before Resolve is reached.
					if (!e.HasAttribute("path"))
					{
						throw new ArgumentException("path property is not specified", "e");
					}
					string path = e.GetAttribute("path");
					ObjectController controller = Resolve(path);
					controller.Run(e);
					break;
				default:
					base.Execute(e);
					break;
			}
		}

		public override ObjectController Resolve(string path)
		{
			string[] split = SplitFirstNode(path);
			ToolStripItem item = null;

			foreach (ToolStripItem item2 in ((MenuStrip)Target).Items)
			{
				// Case-insensitive match against either Name or Text, and the first hit wins; for
				// example "FILE" matches an item whose Text is "File".
				if (item2.Name.ToLower() == split[0].ToLower() || item2.Text.ToLower() == split[0].ToLower())
				{
					item = item2;
					break;
				}
			}

			if (item == null)
			{
				throw new InvalidOperationException(string.Format("the name \"{0}\" is not recognized as a tool strip item in a menu strip", split[0]));
			}

			ObjectController firstController;
			// Only menu items are accepted; a separator or other ToolStripItem that matches the
			// node throws instead of resolving.
			if (item is ToolStripMenuItem)
			{
				firstController = new ToolStripMenuItemController(Controller, (ToolStripMenuItem)item);
			}
			else
			{
				throw new InvalidOperationException(string.Format("the type of the control \"{0}\" is not recognized ({1})", split[0], item.GetType().FullName));
			}

			if (split.Length == 1)
			{
				return firstController;
			}
			else
			{
				return firstController.Resolve(split[1]);
			}

		}

		public override void AppendDescription(XmlElement describeElement)
		{
			base.AppendDescription(describeElement);

			XmlDocument d = describeElement.OwnerDocument;
			{
				XmlElement e;
				// One element per top-level item with its name and text, followed by the menu
				// command and its path attribute.
				foreach (ToolStripItem item in ((MenuStrip)Target).Items)
				{
					e = d.CreateElement("element");
					e.SetAttribute("name", item.Name);
					e.SetAttribute("text", item.Text);
					describeElement.AppendChild(e);
				}
				e = (XmlElement)describeElement.AppendChild(d.CreateElement("command"));
				e.SetAttribute("name", "menu");
				e.SetAttribute("description", "Sets the current object to the menu object resolved from this according to the specified path.");
				XmlElement e2 = (XmlElement)e.AppendChild(d.CreateElement("attribute"));
				e2.SetAttribute("name", "path");
				e2.SetAttribute("description", "The path to resolve from the current object");
			}
		}
	}
}
