/*
 * Exposes a ListViewItem to XML commands. Resolve looks up the first path segment as a subitem
 * through TryResolve, wraps it with the owning Controller and resolves any remaining path from
 * that wrapper. If no subitem matches, the whole path goes to the base Resolve. Execute handles
 * selection, visibility and checkbox commands on the item and forwards any other name to the base
 * class. AppendDescription lists each subitem and then the five commands.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace LanveTec.ENController.UI
{
	/// <summary>
	/// Summary description for ListViewItemController.
	/// </summary>
	class ListViewItemController : ObjectController
	{
		public ListViewItemController(Controller controller, ListViewItem listViewItem) : base(controller,listViewItem)
		{
		}

		/// <summary>
		/// Read from the target on each access, so every lookup sees the current subitem
		/// collection.
		/// </summary>
		private ListViewItem.ListViewSubItemCollection SubItems
		{
			get
			{
				return ((ListViewItem)this.Target).SubItems;
			}
		}

		/// <summary>
		/// Tries three forms in order: an in-range index, an exact Text or Name, then "Type[key]".
		/// For example, "2" with three subitems returns the third. "5" with three subitems skips
		/// the index step and can still match a subitem whose text is "5". On duplicates, the first
		/// match in collection order wins.
		/// </summary>
		private bool TryResolve(String s,out ListViewItem.ListViewSubItem e)
		{
			int number;
			if(Int32.TryParse(s, out number) && number >= 0 && number < this.SubItems.Count)
			{
				e = this.SubItems[number];
				return true;
			}

			foreach(ListViewItem.ListViewSubItem subItem in this.SubItems)
			{
				if(subItem.Text == s || subItem.Name == s)
				{
					e = subItem;
					return true;
				}
			}

			// For the bracket form, the trailing ']' is removed from the key only when the split
			// yields exactly two parts.
			if(s.Contains("["))
			{
				string[] stringParts = SplitFirstNode(s,'[');
				if(stringParts.Length == 2 && stringParts[1].EndsWith("]"))
				{
					stringParts[1] = stringParts[1].Substring(0,stringParts[1].Length - 1);
				}


				// Any other number of parts skips the bracket lookup and reports no match.
				if(stringParts.Length == 2)
				{
					String c = stringParts[0];
					// Is there anything in SubItems ?
					if(this.SubItems.Count > 0)
					{
						// The type is checked against the first subitem only. An in-range numeric
						// key then selects by index. Otherwise each subitem whose type matches is
						// compared by Text or Name.
						if(ImplementsType(c, this.SubItems[0].GetType())
						   && Int32.TryParse(stringParts[1], out number) && number >= 0 && number < this.SubItems.Count)
						{
							e = this.SubItems[number];
							return true;
						}
						else
						{
							foreach(ListViewItem.ListViewSubItem subItem in this.SubItems)
							{
								if(ImplementsType(c, subItem.GetType()))
								{
									if(stringParts[1] == subItem.Text || stringParts[1] == subItem.Name)
									{
										e = subItem;
										return true;
									}
								}
							}
					   }
					} // end Were there any items in SubItems ?
				}
			}

			// The out value is null whenever no form matches.
			e = null;
			return false;
		} // end TryResolve method

		public override ObjectController Resolve(string path)
		{
			string[] parts = SplitFirstNode(path);

			ListViewItem.ListViewSubItem e;
			if(TryResolve(parts[0], out e))
			{
				// The raw segment, brackets included, is passed as the name of the child
				// controller.
				ObjectController subItemController = this.Controller.GetController(parts[0], e, this);
				if(parts.Length == 1)
					return subItemController;
				else
					return subItemController.Resolve(parts[1]);
			}

			// Reached only when TryResolve found no subitem for the first segment.
			return base.Resolve (path);

		} // end Resolve method
		
		public override void Execute(XmlElement e)
		{
			switch(e.Name)
			{
				case "addToSelection":
				{
					// Both selection-list commands throw on a single-select list view, so they
					// apply only when MultiSelect is on.
					if(((ListViewItem)this.Target).ListView.MultiSelect == false)
						throw new InvalidOperationException("can not add to the selection for a list view that only allows a single selection");
					((ListViewItem)this.Target).Selected = true;
					return;
				}

				case "removeFromSelection":
				{
					if(((ListViewItem)this.Target).ListView.MultiSelect == false)
						throw new InvalidOperationException("can not add to the selection for a list view that only allows a single selection");
					((ListViewItem)this.Target).Selected = false;
					return;
				}

				case "select":
				{
					// On a multi-select list, every selected item is cleared first, so the target
					// ends up as the only selection. On a single-select list, only Selected is
					// set.
					if(((ListViewItem)this.Target).ListView.MultiSelect == true)
						foreach(ListViewItem item in ((ListViewItem)this.Target).ListView.SelectedItems)
							item.Selected = false;
					((ListViewItem)this.Target).Selected = true;
					return;
				}

				case "show":
				{
					((ListViewItem)this.Target).EnsureVisible();
					return;
				}

				case "toggle":
				{
					// Toggling needs a list view with check boxes. Each call flips Checked, so two
					// calls restore the original state.
					if(((ListViewItem)this.Target).ListView.CheckBoxes == false)
						throw new InvalidOperationException("can not check items in this list box");
					((ListViewItem)this.Target).Checked = !((ListViewItem)this.Target).Checked;
					return;
				}
			} // end switch statement

			base.Execute(e);
		} // end Execute method

		public override void AppendDescription(System.Xml.XmlElement describeElement)
		{
			base.AppendDescription(describeElement);
			XmlDocument ownerDoc = describeElement.OwnerDocument;

			XmlElement subItemElement;
			// One "element" entry for each subitem, carrying its runtime type name and text, ahead
			// of the command entries.
			foreach(ListViewItem.ListViewSubItem subItem in this.SubItems)
			{
				subItemElement = ownerDoc.CreateElement("element");
				subItemElement.SetAttribute("type",subItem.GetType().Name);
				subItemElement.SetAttribute("text",subItem.Text);
				describeElement.AppendChild(subItemElement);
			}

			XmlElement commandElement;
			commandElement = (XmlElement)describeElement.AppendChild(ownerDoc.CreateElement("command"));
			commandElement.SetAttribute("name","addToSelection");
			commandElement.SetAttribute("description","Adds the current ListViewItem object to the set of selected objects.");

			commandElement = (XmlElement)describeElement.AppendChild(ownerDoc.CreateElement("command"));
			commandElement.SetAttribute("name","removeFromSelection");
			commandElement.SetAttribute("description","Removes the current ListViewItem object from the set of selected objects.");

			commandElement = (XmlElement)describeElement.AppendChild(ownerDoc.CreateElement("command"));
			commandElement.SetAttribute("name","select");
			commandElement.SetAttribute("description","Selects the current ListViewItem object.");

			commandElement = (XmlElement)describeElement.AppendChild(ownerDoc.CreateElement("command"));
			commandElement.SetAttribute("name","show");
			commandElement.SetAttribute("description","Ensures that the specified list view object is visible.");
			
			commandElement = (XmlElement)describeElement.AppendChild(ownerDoc.CreateElement("command"));
			commandElement.SetAttribute("name","toggle");
			commandElement.SetAttribute("description","Toggles the state of the current ListViewItem in a ListView that has check boxes.");

		} // end AppendDescription method
		
	} // end ListViewItemController class

} // end namespace
