/*
 * Drives a DataGridView from XML commands: selecting it, starting or ending a cell edit, and
 * scrolling by named step amounts or by percentage. Scrolling finds the grid's own HScrollBar and
 * VScrollBar among its child controls and reads their limits and step sizes from them. Horizontal
 * moves are applied through HorizontalScrollingOffset, while vertical moves set the vertical
 * scroll bar's Value directly. AppendDescription lists each command and attribute handled here,
 * after the base description.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using LanveTec.ENController;

namespace LanveTec.ENController.UI
{
	/// <summary>
	/// Summary description for DataGridViewController.
	/// </summary>
	internal class DataGridViewController : ControlController
	{
		public DataGridViewController(Controller controller, DataGridView dataGridView)
			: base(controller, dataGridView)
		{ }
		/// <summary>
		/// beginEdit and endEdit select the grid before calling the edit method, so the grid is
		/// active first. BeginEdit(true) also selects all of the cell's contents.
		/// </summary>
		public override void Execute(XmlElement commandElement)
		{
			switch (commandElement.LocalName)
			{
				case "select":
					((DataGridView)Target).Select();
					break;
				case "beginEdit":
					((DataGridView)Target).Select();
					((DataGridView)Target).BeginEdit(true);
					break;
				case "endEdit":
					((DataGridView)Target).Select();
					((DataGridView)Target).EndEdit();
					break;
				case "scroll":
					Scroll(commandElement);
					break;
				case "scrollHorizontal":
					ScrollHorizontal(commandElement);
					break;
				case "scrollVertical":
					ScrollVertical(commandElement);
					break;
				case "setScrollPercent":
					SetScrollPercent(commandElement);
					break;
				default:
					base.Execute(commandElement);
					break;
			}
		}
		/// <summary>
		/// Maps a scroll-amount name to a signed change that keeps Value plus the change within
		/// Minimum..Maximum. NoAmount, NoScroll and an empty string (what GetAttribute returns for
		/// an absent attribute) give 0 without reading the bar, so a null bar only works for those.
		/// Any other unknown name throws ArgumentException.
		/// </summary>
		private int GetScrollAmount(ScrollBar scrollBar, string scrollAmount)
		{
			switch (scrollAmount)
			{
				case "LargeDecrement":
					if ((scrollBar.Minimum - scrollBar.Value) > (-scrollBar.LargeChange))
						return (scrollBar.Minimum - scrollBar.Value);
					else
						return -scrollBar.LargeChange;
				case "SmallDecrement":
					// Clamping example: with Minimum 0, Value 3 and SmallChange 5, Minimum minus
					// Value is -3, which is greater than -5, so -3 is returned and the bar stops
					// at 0 instead of overshooting.
					if ((scrollBar.Minimum - scrollBar.Value) > -scrollBar.SmallChange)
						return (scrollBar.Minimum - scrollBar.Value);
					else
						return -scrollBar.SmallChange;
				case "NoAmount":
					return 0;
				case "LargeIncrement":
					// The increment cases clamp against Maximum the same way. For example, Maximum
					// 100, Value 98 and LargeChange 10 return 2.
					if ((scrollBar.Maximum - scrollBar.Value) < scrollBar.LargeChange)
						return (scrollBar.Maximum - scrollBar.Value);
					else
						return scrollBar.LargeChange;
				case "SmallIncrement":
					if ((scrollBar.Maximum - scrollBar.Value) < scrollBar.SmallChange)
						return (scrollBar.Maximum - scrollBar.Value);
					else
						return scrollBar.SmallChange;
				case "NoScroll":
					return 0;
				case "":
					return 0;
				default:
					throw new System.ArgumentException(@"the scroll amount is not recognized", "scrollAmount");
			}
		}

		/// <summary>
		/// Returns the first HScrollBar among the grid's child controls, or null if there is none.
		/// </summary>
		private HScrollBar HScrollBar
		{
			get
			{
				foreach (Control control in ((DataGridView)Target).Controls)
					if (control is HScrollBar)
						return (HScrollBar)control;
				return null;
			}
		}
		/// <summary>
		/// Returns the first VScrollBar among the grid's child controls, or null if there is none.
		/// </summary>
		private VScrollBar VScrollBar
		{
			get
			{
				foreach (Control control in ((DataGridView)Target).Controls)
					if (control is VScrollBar)
						return (VScrollBar)control;
				return null;
			}
		}
		private void Scroll(XmlElement commandElement)
		{
			// Both amounts are computed from the current positions before either move is applied.
			int hAmount = GetScrollAmount(HScrollBar, commandElement.GetAttribute("horizontalAmount"));
			int vAmount = GetScrollAmount(VScrollBar, commandElement.GetAttribute("verticalAmount"));
			((DataGridView)Target).HorizontalScrollingOffset += hAmount;
			// Unlike the horizontal move, the vertical move writes the scroll bar's Value rather
			// than a property of the grid.
			VScrollBar.Value += vAmount;
		}
		private void ScrollHorizontal(XmlElement commandElement)
		{
			int amount = GetScrollAmount(HScrollBar, commandElement.GetAttribute("amount"));
			((DataGridView)Target).HorizontalScrollingOffset += amount;
		}
		private void ScrollVertical(XmlElement commandElement)
		{
			int amount = GetScrollAmount(VScrollBar, commandElement.GetAttribute("amount"));
			VScrollBar.Value += amount;
		}
		/// <summary>
		/// Each axis is optional: an absent attribute or the literal "NoScroll" leaves that axis
		/// unchanged. Percent text is parsed with the invariant culture, so the decimal separator
		/// is a period.
		/// </summary>
		private void SetScrollPercent(XmlElement commandElement)
		{
			if ((commandElement.HasAttribute("horizontalPercent"))
				&& (commandElement.GetAttribute("horizontalPercent") != "NoScroll"))
			{
				double hPercent = double.Parse(commandElement.GetAttribute("horizontalPercent"), System.Globalization.CultureInfo.InvariantCulture);
				HScrollBar hScroll = HScrollBar;
				// The position is Minimum + (Maximum - Minimum) * percent / 100, rounded by
				// Convert.ToInt32. For example, Minimum 0, Maximum 200 and "25.5" give 51.
				int hPos = System.Convert.ToInt32(hScroll.Minimum + (((hScroll.Maximum - hScroll.Minimum) * hPercent) / 100));

				((DataGridView)Target).HorizontalScrollingOffset = hPos;
			}
			if ((commandElement.HasAttribute("verticalPercent"))
				&& (commandElement.GetAttribute("verticalPercent") != "NoScroll"))
			{
				double vPercent = double.Parse(commandElement.GetAttribute("verticalPercent"), System.Globalization.CultureInfo.InvariantCulture);
				VScrollBar vScroll = VScrollBar;
				// The same formula is used vertically, but the result goes to the scroll bar's
				// Value.
				int vPos = System.Convert.ToInt32(vScroll.Minimum + (((vScroll.Maximum - vScroll.Minimum) * vPercent) / 100));

				vScroll.Value = vPos;
			}
		}

		/// <summary>
		/// Each command element has a name and a description, and commands that take parameters get
		/// nested attribute elements. Keep this list in step with the cases in Execute.
		/// </summary>
		public override void AppendDescription(XmlElement describeElement)
		{
			base.AppendDescription(describeElement);

			XmlDocument document = describeElement.OwnerDocument;
			XmlElement command;

			command = (XmlElement)describeElement.AppendChild(document.CreateElement("command"));
			command.SetAttribute("name", "select");
			command.SetAttribute("description", "Activates the control.");

			command = (XmlElement)describeElement.AppendChild(document.CreateElement("command"));
			command.SetAttribute("name", "beginEdit");
			command.SetAttribute("description", "Begins editing the text in the current cell of this DataGridView object.");

			command = (XmlElement)describeElement.AppendChild(document.CreateElement("command"));
			command.SetAttribute("name", "endEdit");
			command.SetAttribute("description", "Ends editing the text in the current cell of this DataGridView object.");

			command = (XmlElement)describeElement.AppendChild(document.CreateElement("command"));
			command.SetAttribute("name", "scroll");
			command.SetAttribute("description", "Scrolls the visible region of the content area horizontally and vertically.");
			{
				XmlElement attribute = (XmlElement)command.AppendChild(document.CreateElement("attribute"));
				attribute.SetAttribute("name", "horizontalAmount");
				attribute.SetAttribute("description", "The horizontal increment specific to the control. NoScroll should be passed in if the control cannot be scrolled in this direction.");
				attribute = (XmlElement)command.AppendChild(document.CreateElement("attribute"));
				attribute.SetAttribute("name", "verticalAmount");
				attribute.SetAttribute("description", "The vertical increment specific to the control. NoScroll should be passed in if the control cannot be scrolled in this direction.");
			}

			command = (XmlElement)describeElement.AppendChild(document.CreateElement("command"));
			command.SetAttribute("name", "scrollHorizontal");
			command.SetAttribute("description", "Scrolls the currently visible region of the content area, horizontally, the specified ScrollAmount.");
			{
				XmlElement attribute = (XmlElement)command.AppendChild(document.CreateElement("attribute"));
				attribute.SetAttribute("name", "amount");
				attribute.SetAttribute("description", "The horizontal ScrollAmount increment specific to the control.");
			}

			command = (XmlElement)describeElement.AppendChild(document.CreateElement("command"));
			command.SetAttribute("name", "scrollVertical");
			command.SetAttribute("description", "Scrolls the currently visible region of the content area, vertically, the specified ScrollAmount.");
			{
				XmlElement attribute = (XmlElement)command.AppendChild(document.CreateElement("attribute"));
				attribute.SetAttribute("name", "amount");
				attribute.SetAttribute("description", "The vertical ScrollAmount increment specific to the control.");
			}

			command = (XmlElement)describeElement.AppendChild(document.CreateElement("command"));
			command.SetAttribute("name", "setScrollPercent");
			command.SetAttribute("description", "Sets the horizontal and/or vertical scroll position as a percentage of the total content area within the DataGridView.");
			{
				XmlElement attribute = (XmlElement)command.AppendChild(document.CreateElement("attribute"));
				attribute.SetAttribute("name", "horizontalPercent");
				attribute.SetAttribute("description", "The percentage of the total horizontal content area. NoScroll should be passed in if the control cannot be scrolled in this direction.");
				attribute = (XmlElement)command.AppendChild(document.CreateElement("attribute"));
				attribute.SetAttribute("name", "verticalPercent");
				attribute.SetAttribute("description", "The percentage of the total vertical content area. NoScroll should be passed in if the control cannot be scrolled in this direction.");
			}
		}
	}
}
