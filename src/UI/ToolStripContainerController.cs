/*
 * Resolves paths into the tool strips docked around a ToolStripContainer. The first node has the
 * form Type or Type[name-or-text]; the four edge panels are searched top, left, bottom, right, and
 * the first matching item goes to Controller.GetController, whose returned controller resolves any
 * remaining path. Unmatched nodes fall back to the base control controller, and the description
 * lists every item in the same panel order.
 */
using System;
using System.Xml;
using System.Windows.Forms;

using LanveTec.ENController.Utilities;
using LanveTec.ENController;

namespace LanveTec.ENController.UI
{
	internal class ToolStripContainerController : ControlController
	{
		ToolStripContainer toolStripContainer;

		internal ToolStripContainerController(Controller controller, ToolStripContainer toolStripContainer)
			: base(controller, toolStripContainer)
		{
			this.toolStripContainer = toolStripContainer;
		}

		/// <summary>
		/// Walks rows, then their ToolStrips, then items; each control in a row is cast to
		/// ToolStrip, so any other control there throws.
		/// </summary>
		bool TryResolve(ToolStripPanel tsp, string[] s2, out object c)
		{
			foreach (ToolStripPanelRow row in tsp.Rows)
			{
				foreach (Control control in row.Controls)
				{
					foreach (ToolStripItem item in ((ToolStrip)control).Items)
					{
						if (ImplementsType(s2[0], item.GetType()))
						{
							// With no bracket part the first item of the type matches; otherwise
							// Name must match exactly, or Text must match once line breaks, spaces
							// and slashes are stripped, so "[Save As]" matches Text "Save/As".
							if ((s2.Length == 1) || s2[1] == item.Name ||
								s2[1].Replace(" ", "").Replace("/", "")  ==
								item.Text.Replace("\n", "").Replace("\r", "").Replace(" ", "").Replace("/", ""))
							{
								c = item;
								return true;
							}
						}
					}
				}
			}
			c = null;
			return false;
		}

		public override ObjectController Resolve(string path)
		{
			string[] s1 = SplitFirstNode(path);
			object item = null;

			char[] delim = new char[] { '[' };
			// "ToolStripButton[Save]" splits into {"ToolStripButton", "Save]"} and the closing
			// bracket is then trimmed; the limit of 2 keeps any further brackets inside the name.
			string[] s2 = s1[0].Split(delim, 2);
			if (s2.Length == 2)
			{
				if (s2[1].EndsWith("]"))
				{
					s2[1] = s2[1].Substring(0, s2[1].Length - 1);
				}
			}

			if (TryResolve(toolStripContainer.TopToolStripPanel, s2, out item)
				|| TryResolve(toolStripContainer.LeftToolStripPanel, s2, out item)
				|| TryResolve(toolStripContainer.BottomToolStripPanel, s2, out item)
				|| TryResolve(toolStripContainer.RightToolStripPanel, s2, out item))
			{
				if (s1.Length == 1)
				{
					return Controller.GetController(s1[0], item, this);
				}
				else
				{
					return Controller.GetController(s1[0], item, this).Resolve(s1[1]);
				}
			}
			return base.Resolve(path);
		}

		/// <summary>
		/// Gives the base class the content panel as the default sub-container.
		/// </summary>
		protected override Control DefaultSubContainer
		{
			get { return ((ToolStripContainer)Target).ContentPanel; }
		}

		public override void AppendDescription(XmlElement describeElement)
		{
			base.AppendDescription(describeElement);

			AppendDescription(describeElement, toolStripContainer.TopToolStripPanel);
			AppendDescription(describeElement, toolStripContainer.LeftToolStripPanel);
			AppendDescription(describeElement, toolStripContainer.BottomToolStripPanel);
			AppendDescription(describeElement, toolStripContainer.RightToolStripPanel);
		}

		private void AppendDescription(XmlElement describeElement, ToolStripPanel tsp)
		{
			XmlDocument describeDocument = describeElement.OwnerDocument;
			XmlElement e;

			foreach (ToolStripPanelRow row in tsp.Rows)
			{
				foreach (Control control in row.Controls)
				{
					foreach (ToolStripItem item in ((ToolStrip)control).Items)
					{
						e = describeDocument.CreateElement("element");
						e.SetAttribute("type", item.GetType().Name);
						e.SetAttribute("name", item.Name);
						e.SetAttribute("text", item.Text);
						describeElement.AppendChild(e);
					}
				}
			}
		}
   }


}
