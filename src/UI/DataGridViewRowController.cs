using System;
using System.Windows.Forms;
using System.Xml;

namespace LanveTec.ENController.UI
{
	/// <summary>
	/// Controls a DataGridViewRow.
	/// </summary>
	internal class DataGridViewRowController : ObjectController
	{
		public DataGridViewRowController(Controller controller, DataGridViewRow dataGridViewRow) : base(controller, dataGridViewRow)
		{

		}

		#region Resolve
		private DataGridViewCellCollection Cells
		{
			get { return ((DataGridViewRow)Target).Cells; }
		}

		private bool TryResolve(string s, out DataGridViewCell c)
		{
			int i;
			// A number in range always picks the cell by position, before any match by value.
			if (int.TryParse(s, out i) && i >= 0 && i < Cells.Count)
			{
				c = Cells[i];
				return true;
			}
			foreach (DataGridViewCell cell in Cells)
			{
				// Otherwise the first cell whose value text or column header text equals s is
				// taken.
				if ((cell.Value != null && s == cell.Value.ToString()) ||
					(cell.DataGridView.Columns[cell.ColumnIndex].HeaderCell != null && s == cell.DataGridView.Columns[cell.ColumnIndex].HeaderCell.Value.ToString()))
				{
					c = cell;
					return true;
				}
			}
			if (s.Contains("["))
			{
				string[] s2 = SplitFirstNode(s,'[');
				if (s2.Length == 2 && s2[1].EndsWith("]"))
					s2[1]=s2[1].Substring(0, s2[1].Length-1);
				if (s2.Length == 2 && Cells.Count > 0)
				{
					// Accepts "Cells[2]", "@Cells[2]" or a cell type name with an index. The type
					// is checked against the first cell only.
					if ( ImplementsType(s2[0], Cells[0].GetType()) || s2[0]  == "Cells" || s2[0] == "@Cells")
					{
						if (int.TryParse(s2[1], out i) && i >= 0 && i < Cells.Count)
						{
							c = Cells[i];
							return true;
						}
					}
				}
				// If the bracket does not hold a valid index, its text is matched against the
				// value or header text of cells of that type.
				foreach (DataGridViewCell cell in Cells)
				{
					if ( ImplementsType(s2[0], cell.GetType()) || s2[0]  == "Cells" || s2[0] == "@Cells")
					{
						if ((cell.Value != null && s2[1] == cell.Value.ToString()) ||
							(cell.DataGridView.Columns[cell.ColumnIndex].HeaderCell != null && s2[1] == cell.DataGridView.Columns[cell.ColumnIndex].HeaderCell.Value.ToString()))
						{
							c = cell;
							return true;
						}
					}
				}
			}
			c = null;
			return false;
		}

		public override ObjectController Resolve(string path)
		{
			string[] s = SplitFirstNode(path);
			DataGridViewCell c;
			if (TryResolve(s[0], out c))
			{
				ObjectController o = Controller.GetController(s[0], c, this);
				if (s.Length == 1)
					return o;
				else
					return o.Resolve(s[1]);
			}
			return base.Resolve(path);
		}

		#endregion

		#region Execute

		private DataGridView GridView
		{
			get { return ((DataGridViewRow)Target).DataGridView;}
		}

		private void ShowRow(int rowIndex)
		{
			// Scrolls up straight to the row, but scrolls down one row at a time until the row
			// falls inside the displayed rows.
			if (rowIndex < GridView.FirstDisplayedScrollingRowIndex)
				GridView.FirstDisplayedScrollingRowIndex = rowIndex;
			else
				while (rowIndex >= NextDisplayedScrollingRowIndex)
					GridView.FirstDisplayedScrollingRowIndex++;
		}

		private int NextDisplayedScrollingRowIndex
		{
			get
			{
				// Returns the index just past the last displayed row, counting visible rows only.
				// Example: with first displayed row 10, three rows displayed and row 11 hidden,
				// rows 10, 12 and 13 are counted and the result is 14.
				int result = GridView.FirstDisplayedScrollingRowIndex;
				int displayedRows = GridView.DisplayedRowCount(false);
				while (displayedRows > 0)
				{
					if (GridView.Rows[result].Visible)
						displayedRows--;
					result++;
				}
				return result;

			}
		}

		public override void Execute(XmlElement e)
		{
			switch (e.Name)
			{
				case "select" :
					((DataGridViewRow)Target).Selected = true;
					break;
				case "show" :
					// Only scrolls when the row is not already displayed.
					if (!((DataGridViewRow)Target).Displayed)
					{
						DataGridViewRow r = (DataGridViewRow)Target;
						ShowRow(r.Index);
					}
					break;
					default :
					base.Execute(e);
					break;
				}
		}

		public override void AppendDescription(XmlElement describeElement)
		{
			base.AppendDescription(describeElement);
			XmlDocument d = describeElement.OwnerDocument;
			XmlElement e;
			foreach (DataGridViewCell c in Cells)
			{
				e = d.CreateElement("element");
				e.SetAttribute("type", c.GetType().Name);
				e.SetAttribute("text", c.Value == null ? "" : c.Value.ToString());
				describeElement.AppendChild(e);
			}
			e = (XmlElement)describeElement.AppendChild(d.CreateElement("command"));
			e.SetAttribute("name", "select");
			e.SetAttribute("description", "Selects the current ListViewItem object.");
			e = (XmlElement)describeElement.AppendChild(d.CreateElement("command"));
			e.SetAttribute("name", "show");
			e.SetAttribute("description", "Ensures that the specified list view object is visible.");
		}
		#endregion
	}
}
