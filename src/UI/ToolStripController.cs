/*
 * Resolves path segments against a ToolStrip's items, matching by Name or Text without regard to
 * case. When no item matches, it falls back to control-based resolution. The description appends
 * each item's name and text after the control description.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace LanveTec.ENController.UI
{
	/// <summary> 
	/// A class to control 
	/// </summary>
	internal class ToolStripController: ControlController
	{
		public ToolStripController(Controller controller, ToolStrip toolStrip): base(controller, toolStrip)
		{

		}


		public override ObjectController Resolve(string path)
		{
			string[] s = SplitFirstNode(path);
			ToolStripItem tsi = null;
			// The first item in Items order that matches by either name or text wins.
			foreach (ToolStripItem ts in ((ToolStrip)Target).Items)
			{
                if (ts.Name.ToLower() == s[0].ToLower() || ts.Text.ToLower() == s[0].ToLower())
				{
					tsi = ts;
					break;
				}
			}
			if (tsi == null)
				return base.Resolve(path);
			// The segment as written, not the item's name, keys the new controller.
			ObjectController o = Controller.GetController(s[0], tsi, this);
			if (s.Length == 1)
				return o;
			else
				return o.Resolve(s[1]);
		}


		public override void AppendDescription(XmlElement describeElement)
		{
			base.AppendDescription(describeElement);
			XmlDocument d = describeElement.OwnerDocument;
			XmlElement e;
			foreach (ToolStripItem ti in ((ToolStrip)Target).Items)
			{
				e = d.CreateElement("element");
				e.SetAttribute("name", ti.Name);
				e.SetAttribute("text", ti.Text);
				describeElement.AppendChild(e);
			}
		}
	}
}
