/*
 * Lets a path address individual ListView items. Resolve matches the first path step to an item,
 * wraps that item through Controller.GetController with this controller as parent, and hands any
 * remaining steps to the new controller. Steps that match no item fall back to the base resolver.
 * AppendDescription lists every item's type name, index and text.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using LanveTec.ENController;

namespace LanveTec.ENController.UI
{
	/// <summary>
	/// Summary description for ListViewController.
	/// </summary>
	internal class ListViewController : ControlController
	{
		public ListViewController(Controller controller, ListView listView)
			: base(controller, listView)
		{
		}

		private ListView.ListViewItemCollection ListViewItems
		{
			get
			{
				return ((ListView)Target).Items;
			}
		}

		/// <summary>
		/// A step is tried in this order: a bare index in range, then an item whose Text matches
		/// exactly, then a bracketed form split by SplitFirstNode with the closing ']' removed. The
		/// bracketed form is read as "ListViewItem[n]" by index, or as a type name plus text.
		/// Out-of-range indexes are not errors; matching just moves on to the next form.
		/// </summary>
		private bool TryResolve(string xPathstep, out ListViewItem result)
		{
			int index;

			if (int.TryParse(xPathstep, out index) && index >= 0 && index < ListViewItems.Count)
			{
				result = ListViewItems[index];
				return true;
			}
			else
			{
				foreach (ListViewItem item in ListViewItems)
				{
					if (item.Text == xPathstep)
					{
						result = item;
						return true;
					}
				}
				if (xPathstep.Contains("["))
				{
					string[] stepComponents = SplitFirstNode(xPathstep, '[');

					if ((stepComponents.Length == 2) && stepComponents[1].EndsWith("]"))
						stepComponents[1] = stepComponents[1].Substring(0, stepComponents[1].Length - 1);

					// For example, with items "a" and "b", both "1" and "ListViewItem[1]" give
					// "b".
					if ((stepComponents.Length == 2) && (stepComponents[0] == "ListViewItem") && int.TryParse(stepComponents[1], out index) && index >= 0 && index < ListViewItems.Count)
					{
						result = ListViewItems[index];
						return true;
					}

					foreach (ListViewItem item in ListViewItems)
					{
						// Here the name before '[' must equal the item's runtime type name and the
						// bracketed part its text, so "ListViewItem[a]" finds a plain ListViewItem
						// with text "a".
						if ((stepComponents[0] == item.GetType().Name) && (stepComponents[1] == item.Text))
						{
							result = item;
							return true;
						}
					}
				}

				result = null;
				return false;
			}
		}
		public override ObjectController Resolve(string path)
		{
			string[] splitFirstStep = SplitFirstNode(path);

			ListViewItem resolveResult;
			if (TryResolve(splitFirstStep[0], out resolveResult))
			{
				ObjectController controlController = Controller.GetController(splitFirstStep[0], resolveResult, this);
				if (splitFirstStep.Length == 1)
					return controlController;
				else
					return controlController.Resolve(splitFirstStep[1]);
			}
			// Steps that match no item are resolved by the base controller.
			return base.Resolve(path);
		}

		public override void AppendDescription(XmlElement describeElement)
		{
			base.AppendDescription(describeElement);
			XmlDocument document = describeElement.OwnerDocument;

			XmlElement element;
			foreach (ListViewItem item in ListViewItems)
			{
				element = document.CreateElement("element");
				element.SetAttribute("type", item.GetType().Name);
				// This is the same number that a bare numeric step resolves to.
				element.SetAttribute("index", item.Index.ToString());
				element.SetAttribute("text", item.Text);
				describeElement.AppendChild(element);
			}
		}
	}
}
