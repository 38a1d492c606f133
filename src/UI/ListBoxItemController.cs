/*
 * Wraps one list box item, fixed by its index at creation, so a script can read its selection
 * state, change the selection and reach the item's own members. Nodes and commands not handled
 * here go to a controller obtained for the item object itself. CheckedListBoxItemController adds a
 * checked state and a toggle command on top of the same paths.
 */
using System;
using LanveTec.ENController;
using System.Windows.Forms;
using System.Xml;
using LanveTec.ENController.Utilities;

namespace LanveTec.ENController.UI
{
	internal class ListBoxItemController : ObjectController
	{
		object item;
		/// <summary>
		/// The position captured at construction; every selection call uses it rather than looking
		/// item up again, so later insertions or removals in the list shift which item it
		/// addresses.
		/// </summary>
		int index;
		private ListBox listBox;

		public ListBoxItemController(Controller controller, ListBox listBox, object item, int index)
			: base(controller, item)
		{
			this.listBox = listBox;
			this.item = item;
			this.index = index;

		}

		public override ObjectController Resolve(string path)
		{
			string[] split = SplitFirstNode(path);

			// "@Selected" yields a controller for the selection flag at index, read at the time of
			// the call; any path after it is not resolved further.
			if (split[0] == "@Selected")
			{
				return Controller.GetController(split[0], listBox.GetSelected(index), this);
			}

			return Controller.GetController(split[0], item, this).Resolve(path);
		}

		public override void Execute(XmlElement e)
		{
			switch (e.Name)
			{
				case "addToSelection":
					listBox.SetSelected(index, true);
					break;
				case "removeFromSelection":
					listBox.SetSelected(index, false);
					break;
				case "select":
					// Clearing first makes this item the only selected one.
					listBox.ClearSelected();
					listBox.SetSelected(index, true);
					break;

				
				default:
					base.Execute(e);
					break;
			}
		}

		public override void AppendDescription(XmlElement describeElement)
		{
			// The item's own description from the generic "object" controller comes first, then
			// the Selected property and the three selection commands are appended after it.
			Controller.GetController("object", item, this).AppendDescription(describeElement);
			XmlDocument d = describeElement.OwnerDocument;
			XmlElement e = d.CreateElement("property");
			e.SetAttribute("name", "Selected");
			e.SetAttribute("type", "Boolean");
			describeElement.AppendChild(e);
			e = (XmlElement)describeElement.AppendChild(d.CreateElement("command"));
			e.SetAttribute("name", "addToSelection");
			e.SetAttribute("description", "Adds the current object to the set of selected objects.");
			e = (XmlElement)describeElement.AppendChild(d.CreateElement("command"));
			e.SetAttribute("name", "removeFromSelection");
			e.SetAttribute("description", "Removes the current object from the set of selected objects.");
			e = (XmlElement)describeElement.AppendChild(d.CreateElement("command"));
			e.SetAttribute("name", "select");
			e.SetAttribute("description", "Selects the current object.");
		}
		
		protected int Index
		{
			get
			{
				return this.index;
			}
		}
	}

	internal class CheckedListBoxItemController : ListBoxItemController
	{
		private CheckedListBox checkedListBox;
	
		public CheckedListBoxItemController(Controller controller, CheckedListBox checkedListBox, object item, int index)
			: base(controller, checkedListBox, item, index)
		{
			this.checkedListBox = checkedListBox;
		}

		public override ObjectController Resolve(string path)
		{
			string[] split = SplitFirstNode(path);

			// Only "@Checked" is handled here; every other node, "@Selected" included, goes
			// through the list box item resolution.
			if (split[0] == "@Checked")
			{
				return Controller.GetController(split[0], checkedListBox.GetItemChecked(Index), this);
			}

			return base.Resolve(path);
		}

		public override void Execute(XmlElement e)
		{
			switch (e.Name)
			{
				case "toggle":
					// Reads the current checked state and writes back its negation at the same
					// index.
					checkedListBox.SetItemChecked(Index, !checkedListBox.GetItemChecked(Index));
					break;

				default:
					base.Execute(e);
					break;
			}
		}

		public override void AppendDescription(XmlElement describeElement)
		{
			base.AppendDescription(describeElement);
			XmlDocument d = describeElement.OwnerDocument;
			XmlElement e = d.CreateElement("property");
			e.SetAttribute("name", "Checked");
			e.SetAttribute("type", "Boolean");
			describeElement.AppendChild(e);
			e = (XmlElement)describeElement.AppendChild(d.CreateElement("command"));
			e.SetAttribute("name", "toggle");
			e.SetAttribute("description", "Toggles the state of the current checked list box item.");
		}

	}
}
