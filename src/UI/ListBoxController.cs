/*
 * Exposes a ListBox to path-based control: a numeric first node picks the item at that position
 * and hands the rest of the path to an item controller, while other nodes go to the base control
 * controller. The description adds one indexed element per item.
 */
using System.Xml;

using LanveTec.ENController;
using LanveTec.ENController.Utilities;
using System.Windows.Forms;

namespace LanveTec.ENController.UI
{
	internal class ListBoxController : ControlController
	{
		public ListBoxController(Controller controller, ListBox listBox)
			: base(controller, listBox)
		{
		}

		ListBox.ObjectCollection ListBoxItems
		{
			get { return ((ListBox)Target).Items; }
		}

		/// <summary>
		/// Only an integer node counts as an item reference; "5" on a three-item list reaches the
		/// Items indexer and throws there rather than returning false.
		/// </summary>
		bool TryResolve(string s, out object c, out int index)
		{
			if (int.TryParse(s, out index))
			{
				c = ListBoxItems[index];
				return true;
			}
			c = null;
			return false;
		}

		/// <summary>
		/// Virtual, so a subclass can wrap items in a more specific item controller.
		/// </summary>
		protected virtual ObjectController GetController(object c, int index)
		{
			return new ListBoxItemController(Controller, (ListBox)Target, c, index);
		}

		public override ObjectController Resolve(string path)
		{
			string[] split = SplitFirstNode(path);
			object content;
			int index;
			if (TryResolve(split[0], out content, out index))
			{
				ObjectController controller = GetController(content, index);
				if (split.Length == 1)
				{
					return controller;
				}
				else
				{
					return controller.Resolve(split[1]);
				}
			}
			return base.Resolve(path);
		}

		public override void AppendDescription(XmlElement describeElement)
		{
			base.AppendDescription(describeElement);

			XmlDocument describeDocument = describeElement.OwnerDocument;

			for (int i = 0; i < ListBoxItems.Count; ++i)
			{
				XmlElement e = describeDocument.CreateElement("element");
				e.SetAttribute("index", i.ToString());
				describeElement.AppendChild(e);
			}
		}
	}
}
