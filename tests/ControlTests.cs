/*
 * Builds forms of real WinForms controls and runs a script against each through ScriptRunner.
 * Scripts address controls by path segments of name, text, index or Type[key], act on them, and
 * record asserts whose formulas read properties through {path/@Property}. AllPass then requires at
 * least one assert, all of them passing, and no error.
 */
using System.Windows.Forms;
using System.Xml;

using Xunit;

namespace LanveTec.ENController.Tests
{
	/// <summary>
	/// The commands of the controllers for each kind of control.
	/// </summary>
	public class ControlTests
	{
		/// <summary>
		/// The three-state box is toggled once, then twice more: the asserts expect Checked after
		/// the first toggle, as CheckBox.Checked is also true when Indeterminate, and unchecked
		/// after the third, so toggling should cycle through all three states.
		/// </summary>
		[Fact]
		public void PressesButtonsAndToggles()
		{
			XmlElement log = ScriptRunner.Run(form =>
			{
				Button button = ScriptRunner.Add(form, new Button(), "go", "Go");
				button.Click += delegate { button.Text = "clicked"; };
				ScriptRunner.Add(form, new CheckBox(), "check");
				ScriptRunner.Add(form, new CheckBox(), "three").ThreeState = true;
				// First starts checked, so the select assert expects selecting second to clear it.
				ScriptRunner.Add(form, new RadioButton(), "first").Checked = true;
				ScriptRunner.Add(form, new RadioButton(), "second");
			}, @"<script>
	<control path='go'><invoke/></control>
	<assert id='button'>{go/@Text} = 'clicked'</assert>
	<control path='check'><toggle/></control>
	<assert id='check'>{check/@Checked}</assert>
	<control path='check'><toggle/></control>
	<assert id='uncheck'>NOT {check/@Checked}</assert>
	<control path='three'><toggle/></control>
	<assert id='indeterminate'>{three/@Checked}</assert>
	<control path='three'><toggle/><toggle/></control>
	<assert id='walked'>NOT {three/@Checked}</assert>
	<control path='second'><select/></control>
	<assert id='select'>{second/@Checked} AND NOT {first/@Checked}</assert>
	<control path='second'><removeFromSelection/></control>
	<assert id='remove'>NOT {second/@Checked}</assert>
	<control path='first'><addToSelection/></control>
	<assert id='add'>{first/@Checked}</assert>
</script>");
			ScriptRunner.AllPass(log);
		}

		/// <summary>
		/// list/2 addresses an item by index and view/two by text; ListViewItem[1] reaches the same
		/// item by type and index, and view/two/1 reaches its sub-item 1, 'dos'.
		/// </summary>
		[Fact]
		public void SelectsInLists()
		{
			XmlElement log = ScriptRunner.Run(form =>
			{
				ScriptRunner.Add(form, new ComboBox(), "combo").Items.AddRange(new object[] { "a", "b", "c" });
				ListBox list = ScriptRunner.Add(form, new ListBox(), "list");
				// MultiExtended lets items 2 and 0 stay selected together; in single mode
				// selecting 0 would drop 2 and fail listAdd.
				list.SelectionMode = SelectionMode.MultiExtended;
				list.Items.AddRange(new object[] { "x", "y", "z" });
				ScriptRunner.Add(form, new CheckedListBox(), "checks").Items.AddRange(new object[] { "p", "q" });
				ListView view = ScriptRunner.Add(form, new ListView(), "view");
				view.View = View.Details;
				view.CheckBoxes = true;
				view.Columns.Add("A");
				view.Columns.Add("B");
				view.Items.Add(new ListViewItem(new[] { "one", "uno" }));
				view.Items.Add(new ListViewItem(new[] { "two", "dos" }));
				// With only three items, 7 is no valid index, so the viewNumericText assert
				// expects view/7 and ListViewItem[7] to fall back to the item whose text is '7',
				// and likewise 8 to its sub-item '8'.
				view.Items.Add(new ListViewItem(new[] { "7", "8" }));
			}, @"<script>
	<control path='combo'><select index='1'/></control>
	<assert id='comboIndex'>{combo/@Text} = 'b'</assert>
	<control path='combo'><select>c</select></control>
	<assert id='comboText'>{combo/@SelectedIndex} = 2</assert>
	<control path='list/2'><select/></control>
	<control path='list/0'><addToSelection/></control>
	<assert id='listAdd'>{list/2/@Selected} AND {list/0/@Selected} AND NOT {list/1/@Selected}</assert>
	<control path='list/2'><removeFromSelection/></control>
	<assert id='listRemove'>NOT {list/2/@Selected} AND {list/0/@Selected}</assert>
	<control path='list/1'><select/></control>
	<assert id='listSelect'>{list/1/@Selected} AND NOT {list/0/@Selected}</assert>
	<control path='checks/1'><toggle/></control>
	<assert id='checked'>{checks/1/@Checked} AND NOT {checks/0/@Checked}</assert>
	<control path='view/two'><select/></control>
	<assert id='viewText'>{view/two/@Selected} AND {view/ListViewItem[1]/@Selected} AND {view/two/1/@Text} = 'dos'</assert>
	<control path='view/one'><addToSelection/></control>
	<assert id='viewAdd'>{view/one/@Selected} AND {view/two/@Selected}</assert>
	<control path='view/one'><removeFromSelection/></control>
	<control path='view/ListViewItem[0]'><toggle/><show/></control>
	<assert id='viewToggle'>NOT {view/one/@Selected} AND {view/one/@Checked}</assert>
	<assert id='viewNumericText'>{view/7/8/@Text} = '8' AND {view/ListViewItem[7]/ListViewSubItem[8]/@Text} = '8'</assert>
</script>");
			ScriptRunner.AllPass(log);
		}

		/// <summary>
		/// Segments match node text level by level, so tree/Root/Child is Child under Root, and
		/// TreeNode[Root] reaches Root by type and text.
		/// </summary>
		[Fact]
		public void WalksTrees()
		{
			XmlElement log = ScriptRunner.Run(form =>
			{
				TreeView tree = ScriptRunner.Add(form, new TreeView(), "tree");
				// TreeNode.BeginEdit throws unless LabelEdit is true, so the beginEdit command
				// needs this.
				tree.LabelEdit = true;
				TreeNode root = tree.Nodes.Add("Root");
				root.Nodes.Add("Child");
				root.Nodes.Add("Other");
			}, @"<script>
	<control path='tree/Root/Child'><select/></control>
	<assert id='select'>{tree/@SelectedNode/@Text} = 'Child'</assert>
	<control path='tree/Root'><expand/></control>
	<assert id='expand'>{tree/Root/@IsExpanded}</assert>
	<control path='tree/Root/Other'><beginEdit/></control>
	<assert id='beginEdit'>{tree/Root/Other/@IsEditing}</assert>
	<control path='tree/Root/Other'><endEdit/></control>
	<control path='tree/TreeNode[Root]'><collapse/></control>
	<assert id='collapse'>NOT {tree/Root/@IsExpanded} AND NOT {tree/Root/Other/@IsEditing} AND {tree/TreeNode[Root]/TreeNode[Other]/@Text} = 'Other'</assert>
</script>");
			ScriptRunner.AllPass(log);
		}

		[Fact]
		public void DrivesGrids()
		{
			XmlElement log = ScriptRunner.Run(form =>
			{
				DataGridView grid = ScriptRunner.Add(form, new DataGridView(), "grid");
				// At 120 pixels high the grid shows far fewer than 40 rows, which gives it the
				// vertical scroll bar the later asserts read.
				grid.SetBounds(0, 0, 300, 120);
				// Otherwise a trailing new-row line would add to the rows and the scroll range.
				grid.AllowUserToAddRows = false;
				grid.Columns.Add("a", "ColA");
				grid.Columns.Add("b", "ColB");
				// This check-box column has header text "9" at index 2, so in a three-column grid
				// a 9 segment can only match the header, as the BeyondCount asserts expect.
				grid.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "9" });
				for (int i = 0; i < 40; i++)
					grid.Rows.Add("a" + i, "b" + i);
			}, @"<script>
	<control path='grid/@Rows[1]'><select/></control>
	<assert id='row'>{grid/@Rows[1]/@Selected}</assert>
	<control path='grid/@Rows[1]/1'><select/></control>
	<assert id='cellIndex'>{grid/@CurrentCell/@RowIndex} = 1 AND {grid/@CurrentCell/@ColumnIndex} = 1</assert>
	<control path='grid/@Rows[2]/a2'><select/></control>
	<assert id='cellValue'>{grid/@CurrentCell/@RowIndex} = 2 AND {grid/@CurrentCell/@ColumnIndex} = 0</assert>
	<control path='grid/@Rows[3]/ColB'><select/></control>
	<assert id='cellHeader'>{grid/@CurrentCell/@RowIndex} = 3 AND {grid/@CurrentCell/@ColumnIndex} = 1</assert>
	<control path='grid'><beginEdit/></control>
	<assert id='beginEdit'>{grid/@IsCurrentCellInEditMode}</assert>
	<control path='grid'><endEdit/></control>
	<assert id='endEdit'>NOT {grid/@IsCurrentCellInEditMode}</assert>
	<control path='grid/@Rows[30]'><show/></control>
	<assert id='show'>{grid/@FirstDisplayedScrollingRowIndex} &gt; 20</assert>
	<control path='grid'><setScrollPercent verticalPercent='0'/><scrollVertical amount='LargeIncrement'/></control>
	<assert id='scroll'>{grid/VScrollBar/@Value} = {grid/VScrollBar/@LargeChange}</assert>
	<control path='grid'><setScrollPercent verticalPercent='100'/></control>
	<assert id='percent'>{grid/VScrollBar/@Value} = {grid/VScrollBar/@Maximum}</assert>
	<control path='grid/@Rows[4]/9'><select/></control>
	<assert id='cellHeaderBeyondCount'>{grid/@CurrentCell/@RowIndex} = 4 AND {grid/@CurrentCell/@ColumnIndex} = 2</assert>
	<control path='grid/@Rows[5]/Cells[9]'><select/></control>
	<assert id='cellsHeaderBeyondCount'>{grid/@CurrentCell/@RowIndex} = 5 AND {grid/@CurrentCell/@ColumnIndex} = 2</assert>
	<control path='grid/@Rows[6]/DataGridViewCheckBoxCell[9]'><select/></control>
	<assert id='cellType'>{grid/@CurrentCell/@RowIndex} = 6 AND {grid/@CurrentCell/@ColumnIndex} = 2</assert>
</script>");
			ScriptRunner.AllPass(log);
		}

		/// <summary>
		/// Paths skip inner panels: split/inner finds a button inside Panel2, and
		/// container/ToolStripButton[Bold] one on a strip in the top panel; its Click sets Checked,
		/// so the toolStrip assert shows that invoke raised Click.
		/// </summary>
		[Fact]
		public void SearchesContainersAndTabs()
		{
			XmlElement log = ScriptRunner.Run(form =>
			{
				TabControl tabs = ScriptRunner.Add(form, new TabControl(), "tabs");
				ScriptRunner.Add(tabs, new TabPage(), "first", "First");
				ScriptRunner.Add(tabs, new TabPage(), "second", "Second");
				SplitContainer split = ScriptRunner.Add(form, new SplitContainer(), "split");
				ScriptRunner.Add(split.Panel2, new Button(), "inner");
				ToolStripContainer container = ScriptRunner.Add(form, new ToolStripContainer(), "container");
				ToolStrip strip = new ToolStrip();
				ToolStripButton bold = new ToolStripButton("Bold");
				bold.Click += delegate { bold.Checked = true; };
				strip.Items.Add(bold);
				container.TopToolStripPanel.Controls.Add(strip);
				ScriptRunner.Add(container.ContentPanel, new TextBox(), "content");
			}, @"<script>
	<control path='tabs/second'><select/></control>
	<assert id='tab'>{tabs/@SelectedTab/@Name} = 'second'</assert>
	<assert id='split'>{split/inner/@Name} = 'inner'</assert>
	<control path='container/ToolStripButton[Bold]'><invoke/></control>
	<assert id='toolStrip'>{container/ToolStripButton[Bold]/@Checked}</assert>
	<assert id='content'>{container/content/@Name} = 'content'</assert>
</script>");
			ScriptRunner.AllPass(log);
		}

		/// <summary>
		/// The script has no assert, and AllPass requires one, so the test instead checks that the
		/// log has no error and that the handlers fired in script order.
		/// </summary>
		[Fact]
		public void InvokesMenusAndToolStrips()
		{
			// Handlers append on the form's thread; ScriptRunner.Run joins that thread before
			// returning, so the string is complete when compared.
			string clicked = "";
			XmlElement log = ScriptRunner.Run(form =>
			{
				MenuStrip menu = ScriptRunner.Add(form, new MenuStrip(), "menu");
				ToolStripMenuItem file = new ToolStripMenuItem("File");
				file.DropDownItems.Add("Open", null, delegate { clicked += "open "; });
				menu.Items.Add(file);
				ToolStrip strip = ScriptRunner.Add(form, new ToolStrip(), "strip");
				// The fourth argument sets Name, so strip/saveButton finds the item by name and
				// strip/Save by text.
				ToolStripButton save = new ToolStripButton("Save", null, delegate { clicked += "save "; }, "saveButton");
				ToolStripDropDownButton more = new ToolStripDropDownButton("More");
				more.DropDownItems.Add("Print", null, delegate { clicked += "print "; });
				strip.Items.Add(save);
				strip.Items.Add(more);
			}, @"<script>
	<menu path='File/Open'><invoke/></menu>
	<control path='menu'><menu path='file/open'><invoke/></menu></control>
	<control path='strip/saveButton'><invoke/></control>
	<control path='strip/Save'><invoke/></control>
	<control path='strip/More/ToolStripMenuItem[Print]'><invoke/></control>
</script>");
			Assert.Null(log.SelectSingleNode("error"));
			// Open appears twice, once through the top-level menu command and once through the
			// menu control, whose lower-case path must still match File and Open.
			Assert.Equal("open open save save print ", clicked);
		}

		/// <summary>
		/// In "hello world" the first "lo" starts at 3 with length 2; char[2-4] gives Start 2 and
		/// End 5, one past its last character, and document ends at the length, 11. Adding
		/// char[7-8] to 3-5 stretches the selection to 3-9, length 6.
		/// </summary>
		[Fact]
		public void SelectsTextRanges()
		{
			XmlElement log = ScriptRunner.Run(form =>
			{
				ScriptRunner.Add(form, new TextBox(), "box");
				ScriptRunner.Add(form, new RichTextBox(), "rich");
			}, @"<script>
	<control path='box'><setValue>hello world</setValue></control>
	<control path='box/text[lo]'><select/></control>
	<assert id='text'>{box/@SelectionStart} = 3 AND {box/@SelectionLength} = 2</assert>
	<assert id='char'>{box/char[2-4]/@Start} = 2 AND {box/char[2-4]/@End} = 5 AND {box/char[3]/@End} = 4 AND NOT EXISTS({box/char[x]})</assert>
	<assert id='document'>{box/document/@End} = 11 AND {box/selection/@Start} = 3 AND {box/selection/@End} = 5</assert>
	<control path='box/char[7-8]'><addToSelection/></control>
	<assert id='add'>{box/@SelectionStart} = 3 AND {box/@SelectionLength} = 6</assert>
	<control path='rich'><setValue>rich text</setValue></control>
	<control path='rich/text[text]'><select/></control>
	<assert id='rich'>{rich/@SelectedText} = 'text'</assert>
</script>");
			ScriptRunner.AllPass(log);
		}

		[Fact]
		public void ClosesTheForm()
		{
			Form main = null;
			XmlElement log = ScriptRunner.Run(form => main = form, @"<script>
	<assert id='open'>{@Visible}</assert>
	<close/>
</script>", () => Assert.False(main.Visible));
			ScriptRunner.AllPass(log);
		}
	}
}
