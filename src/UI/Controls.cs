/*
 * Lets a path string reach objects inside Windows Forms controls. The drop-down button controller
 * matches the first node of the path against its drop-down items by type name and an optional
 * bracketed name or text, and describes those items as XML. The text box controller maps the nodes
 * char[..], document, selection and text[..] to controllers over a TextBoxRange. In both
 * controllers, the rest of the path is handed to the controller just found, and the base Resolve
 * is used when the first node matches nothing. The text box controller also handles the setValue
 * command.
 */
#pragma warning disable 1591

using System;
using System.Xml;
using LanveTec.ENController.UI;
using System.Windows.Forms;
using LanveTec.ENController.Provider;

namespace LanveTec.ENController.UI
{
	#region ToolStripDropDownButtonController
	class ToolStripDropDownButtonController : ObjectController
	{
		internal ToolStripDropDownButtonController(Controller controller, ToolStripDropDownButton toolStripDropDownButton)
			: base(controller, toolStripDropDownButton)
		{
		}

		/// <summary>
		/// s2[0] must name a type the item implements, and s2[1], if present, must equal the item's
		/// Name or Text; the first match in collection order wins.
		/// </summary>
		bool TryResolve(ToolStripItemCollection col, string[] s2, out object o)
		{
			foreach (ToolStripItem item in col)
			{
				if (ImplementsType(s2[0], item.GetType()))
				{
					if (s2.Length == 1 || s2[1] == item.Name || s2[1] == item.Text)
					{
						o = item;
						return true;
					}
				}
			}
			o = null;
			return false;
		}

		public override ObjectController Resolve(string path)
		{
			// s[0] is the first node; s[1] holds the rest of the path when there is one, which is
			// why s.Length decides below whether to return the controller or resolve further.
			string[] s = SplitFirstNode(path), s2;
			object o = null;
			char[] ch = new char[] { '[' };

			// Split at the first bracket only: "ToolStripMenuItem[Open]" gives "ToolStripMenuItem"
			// and "Open]", and the next step strips the trailing bracket.
			s2 = s[0].Split(ch, 2);
			if (s2.Length == 2 && s2[1].EndsWith("]"))
				s2[1] = s2[1].Substring(0, s2[1].Length - 1);

			if (this.TryResolve(((ToolStripDropDownButton)this.Target).DropDownItems, s2, out o))
			{
				if (s.Length == 1)
					return this.Controller.GetController(s[0], o, this);
				else
					return this.Controller.GetController(s[0], o, this).Resolve(s[1]);
			}
			return base.Resolve(path);
		}

		public override void AppendDescription(XmlElement describeElement)
		{
			base.AppendDescription(describeElement);

			XmlElement itemElement;

			// One "element" child is appended for each drop-down item, carrying its type name,
			// Name and Text.
			foreach (ToolStripItem item in ((ToolStripDropDownButton)this.Target).DropDownItems)
			{
				itemElement = describeElement.OwnerDocument.CreateElement("element");
				itemElement.SetAttribute("type", item.GetType().Name);
				itemElement.SetAttribute("name", item.Name);
				itemElement.SetAttribute("text", item.Text);

				describeElement.AppendChild(itemElement);
			}
		}
	}
	#endregion

	#region TextBoxBaseController
	class TextBoxBaseController : ControlController
	{
		public TextBoxBaseController(Controller controller, TextBoxBase textBox)
			: base(controller, textBox)
		{
		}

	
		bool TryResolve(string s, out ObjectController cc)
		{
			// s2[1] still carries the closing bracket here, which TryParseRange and the text
			// branch rely on.
			string[] s2 = SplitFirstNode(s, '[');

			if (s2[0] == "char" || s2[0] == "character")
			{
				// A char node without a bracketed range fails here, and Resolve falls back to the
				// base class.
				if (s2.Length < 2)
				{
					cc = null;
					return false;
				}

				int start, end;
				if (!TryParseRange(s2[1], out start, out end))
				{
					cc = null;
					return false;
				}

				cc = new TextBoxRangeController(this.Controller, new TextBoxRange((TextBoxBase)this.Target, start, end));
				return true;
			}

			if (s2[0] == "document")
			{
				// Covers the whole text, from 0 to TextLength.
				cc = new TextBoxRangeController(this.Controller, new TextBoxRange((TextBoxBase)this.Target, 0, ((TextBoxBase)this.Target).TextLength));
				return true;
			}

			if (s2[0] == "selection")
			{
				// Takes the selection as it is at resolve time; later changes to the selection do
				// not move this range.
				cc = new TextBoxRangeController(this.Controller, new TextBoxRange((TextBoxBase)this.Target, 
					((TextBoxBase)this.Target).SelectionStart, ((TextBoxBase)this.Target).SelectionStart + ((TextBoxBase)this.Target).SelectionLength));
				return true;
			}

			if (s2[0] == "text")
			{
				// Unlike the other branches, a malformed or unmatched text node throws
				// ResolveException instead of letting the base class try.
				if (s2.Length < 2)
					throw new ResolveException("there is no text specified for the text node");

				int i;
				s2[1] = s2[1].TrimEnd(']');

				// Only the first occurrence is used, matched with the culture-sensitive default of
				// IndexOf(string).
				i = ((TextBoxBase)this.Target).Text.IndexOf(s2[1]);
				if (i < 0)
					throw new ResolveException(string.Format("the text \"{0}\" can not be found", s2[1]));

				cc = new TextBoxRangeController(this.Controller, new TextBoxRange((TextBoxBase)this.Target, i, i + s2[1].Length));
				return true;
			}

			cc = null;
			return false;
		}

		/// <summary>
		/// Turns an inclusive bracketed spec into a start and an exclusive end: "3]" gives 3..4 and
		/// "2-5]" gives 2..6.
		/// </summary>
		static bool TryParseRange(string rangeSpec, out int start, out int end)
		{
			start = 0;
			end = 0;
			// Without the closing bracket the spec is rejected, leaving start and end at 0.
			if (!rangeSpec.EndsWith("]"))
				return false;

			string[] s;

			// remove trailing ]
			rangeSpec = rangeSpec.TrimEnd(']');

			// separate range
			s = rangeSpec.Split(new char[] { '-' }, 2);
			if (!int.TryParse(s[0], out start))
				return false;

			if (s.Length == 1)
				end = start + 1;
			else if (int.TryParse(s[1], out end))
				end = end + 1;
			else
				return false;

			return true;
		}

		/// <summary>
		/// return an object controller for an object contained in the specified control object. path is the XPath to
		/// the element within the object
		/// </summary>
		/// <param name="path">the XPath style path to another object </param>
		public override ObjectController Resolve(string path)
		{
			string[] pathComponents = SplitFirstNode(path);

			ObjectController cc;
			if (this.TryResolve(pathComponents[0], out cc))
			{
				// if there are no more names to resolve, return the object
				if (pathComponents.Length == 1)
					return cc;

				return cc.Resolve(pathComponents[1]);
			}

			return base.Resolve(path);
		}

		public override void Execute(XmlElement commandElement)
		{
			switch (commandElement.LocalName)
			{
				// setValue replaces the whole text with the element's inner text, and Refresh
				// repaints the control; every other command goes to the base class.
				case "setValue":
					((TextBoxBase)this.Target).Text = commandElement.InnerText;
					((TextBoxBase)this.Target).Refresh();
					break;
				
				default:
					base.Execute(commandElement);
					break;
			}
		}

	}

	#endregion
}
