/*
 * Resolves script path segments against the child controls of a WinForms control, and describes
 * those children. Resolve first lets the base class handle an "@" property segment. Otherwise it
 * looks for a matching child control. When no child matches, it falls back to the single visible
 * sub-container and resolves the whole path again from there.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace LanveTec.ENController.UI
{
	/// <summary> 
	/// A class to control 
	/// </summary>
	internal class ControlController: ObjectController
	{
		public ControlController(Controller controller, Control containerControl):
			base(controller, containerControl)
		{
		}

		/// <summary>
		/// Tries the segment as a key in Controls first. Otherwise "Type[label]" matches a child
		/// whose class or any base class has that simple name, plus an optional label equal to Name
		/// or to Text once spaces, slashes and line breaks are stripped. For example, "Button[Save
		/// File]" matches a Button whose Text is "Save\r\nFile".
		/// </summary>
		protected virtual bool TryResolve(string s, out Control c)
		{
			c = ((Control)Target).Controls[s];
			if (c != null)
				return true;
			string[] s2 = SplitFirstNode(s,'[');
			if (s2.Length == 2)
				s2[1] = s2[1].TrimEnd(new char[]{']'});
			foreach (Control control in ((Control)Target).Controls)
			{
				if (ImplementsType(s2[0], control.GetType()))
				{
					if (s2.Length == 1 || s2[1] == control.Name
						|| s2[1].Replace(" ", "").Replace("/", "") == control.Text.Replace("\n","").Replace("\r","").Replace(" ", "").Replace("/", ""))
					{
						c = control;
						return true;
					}
				}
			}
			return false;
		}

		public override ObjectController Resolve(string path)
		{
			string[] s = SplitFirstNode(path);
			ObjectController x;
			if (TryGetPropertyController(s[0], out x))
			{
				if (s.Length == 1)
					return x;
				else
					return x.Resolve(s[1]);
			}
			else
			{
				Control c;
				if (!TryResolve(s[0], out c) && DefaultSubContainer != null)
				{
					// The full path is passed, not the remainder, so the first segment is looked
					// up again inside the sub-container.
					return Controller.GetController(s[0], DefaultSubContainer, this).Resolve(path);
				}
				if (c == null)
                    throw new ResolveException(string.Format("the identifier \"{0}\" can not be resolved from {1} \"{2}\"", s[0], Target.GetType().Name, Text == "" ? ((Control)Target).Name: Text));
				ObjectController o = Controller.GetController(s[0], c, this);
				if (s.Length == 1)
					return o;
				else
					return o.Resolve(s[1]);
			}
		}

		/// <summary>
		/// Returns the one visible child that is neither a MenuStrip nor a StatusStrip. It returns
		/// null when there is none or more than one, which ends the fallback in Resolve.
		/// </summary>
		protected virtual Control DefaultSubContainer
		{
			get
			{
				Control result = null;
				Control c = (Control)Target;
				foreach (Control control in c.Controls)
				{
					if (control.Visible && !(control is MenuStrip) && !(control is StatusStrip))
					{
						if (result == null)
							result = control;
						else
							return null;
					}
				}
				return result;
			}
		}

		public override string Text
		{
			get { return ((Control)Target).Text; }
		}

		public override void AppendDescription(XmlElement describeElement)
		{
			base.AppendDescription(describeElement);
			XmlDocument d = describeElement.OwnerDocument;
			XmlElement e;
			foreach (Control c in ((Control)Target).Controls)
			{
				e = d.CreateElement("element");
				e.SetAttribute("type", c.GetType().Name);
				e.SetAttribute("name", c.Name);
				e.SetAttribute("text", c.Text);
				describeElement.AppendChild(e);
			}
			Control defaultContainer = DefaultSubContainer;
			if (defaultContainer != null)
			{
				e = d.CreateElement("defaultElement");
				e.SetAttribute("type", defaultContainer.GetType().Name);
				e.SetAttribute("name", defaultContainer.Name);
				e.SetAttribute("text", defaultContainer.Text);
				describeElement.AppendChild(e);
			}
		}

	}
}
