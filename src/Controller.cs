using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using LanveTec.ENController.UI;
using LanveTec.ENController.UI.Functions;

namespace LanveTec.ENController
{
	/// <summary>
	/// Plays an XML script of commands against the forms of the host application and writes what happened into an XML log.
	/// </summary>
	public class Controller
	{
		#region Class Data
		/// <summary>
		/// Keys are upper case because the formula scanner looks functions up by the upper-cased
		/// name. Add throws on a duplicate key.
		/// </summary>
		private SortedList<string, IFormulaFunction> formulaFunctions = new SortedList<string, IFormulaFunction>();
		/// <summary>
		/// Log documents and their paths are pushed and popped together, so the two stacks always
		/// have the same depth.
		/// </summary>
		private Stack<XmlDocument> logDocuments = new Stack<XmlDocument>();
		private Stack<string> logPaths = new Stack<string>();
		private Stack<XmlElement> windowStack = new Stack<XmlElement>();
		/// <summary>
		/// Used for at most one new form that has no matching window element, and then cleared.
		/// </summary>
		private XmlElement messageBoxElement;
		private List<Form> knownForms;
		private string scriptDirectory;
		private DateTime startTime;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates a controller for the forms of the calling application.
		/// </summary>
		public Controller()
		{
			formulaFunctions.Add("EXISTS", new ExistsFunction());
			formulaFunctions.Add("LOCALIZE", new LocalizeFunction());
		}
		#endregion

		#region Run
		/// <summary>
		/// Runs the commands of a script against the main form of the application and writes the log.
		/// </summary>
		/// <param name="scriptPath">the path to the XML script</param>
		/// <param name="logPath">the path to the XML log to write</param>
		public void Run(string scriptPath, string logPath)
		{
			XmlDocument script = new XmlDocument();
			// With no resolver, loading the script never fetches external DTDs or entities that it
			// names.
			script.XmlResolver = null;
			script.Load(scriptPath);
			// Log files named by nested log elements are resolved against this folder.
			ScriptDirectory = Path.GetDirectoryName(Path.GetFullPath(scriptPath));
			ResetStartTime();
			PushLog(Path.GetFullPath(logPath));
			// The script root is the bottom of the window stack, so its window children are
			// searched last.
			PushWindowStack(script.DocumentElement);
			// Forms that are already open now are never treated as newly opened by OnIdle.
			knownForms = Application.OpenForms.Cast<Form>().ToList();
			// Subscribed before the commands run, so dialogs they open are handled while those
			// commands are still waiting.
			Application.Idle += OnIdle;
			try
			{
				// The first open form is taken as the main form. This fails when no form is open.
				new FormController(Application.OpenForms[0], this).Run(script.DocumentElement);
			}
			finally
			{
				// Unsubscribe before popping, so no idle pass runs against stacks that are already
				// emptied. The log is saved even when a command throws.
				Application.Idle -= OnIdle;
				PopWindowStack();
				PopLogElement();
			}
		}
		#endregion

		#region Properties
		internal SortedList<string, IFormulaFunction> FormulaFunctions
		{
			get { return formulaFunctions; }
		}

		internal string ScriptDirectory
		{
			get { return scriptDirectory; }
			set { scriptDirectory = value; }
		}

		internal DateTime StartTime
		{
			get { return startTime; }
		}

		internal void ResetStartTime()
		{
			startTime = DateTime.Now;
		}
		#endregion

		#region GetController
		/// <summary>
		/// returns the controller for the type of the specified target, or null for a null target
		/// </summary>
		internal ObjectController GetController(string path, object target, ObjectController parent)
		{
			// The first matching case wins, so derived types must stay above their bases:
			// CheckedListBox above ListBox, MenuStrip above ToolStrip, and Form and every specific
			// control above Control. Anything unlisted gets a plain ObjectController.
			switch (target)
			{
				case null:
					return null;
				case Form form:
					return new FormController(form, this);
				case Button button:
					return new ButtonController(this, button);
				case CheckBox checkBox:
					return new CheckBoxController(this, checkBox);
				case RadioButton radioButton:
					return new RadioButtonController(this, radioButton);
				case ComboBox comboBox:
					return new ComboBoxController(this, comboBox);
				case CheckedListBox checkedListBox:
					return new CheckedListBoxController(this, checkedListBox);
				case ListBox listBox:
					return new ListBoxController(this, listBox);
				case ListView listView:
					return new ListViewController(this, listView);
				case ListViewItem listViewItem:
					return new ListViewItemController(this, listViewItem);
				case TreeView treeView:
					return new TreeViewController(this, treeView);
				case TreeNode treeNode:
					return new TreeNodeController(this, treeNode);
				case DataGridView dataGridView:
					return new DataGridViewController(this, dataGridView);
				case DataGridViewRow dataGridViewRow:
					return new DataGridViewRowController(this, dataGridViewRow);
				case DataGridViewCell dataGridViewCell:
					return new DataGridViewCellController(this, dataGridViewCell);
				case TabPage tabPage:
					return new TabPageController(this, tabPage);
				case SplitContainer splitContainer:
					return new SplitContainerController(this, splitContainer);
				case ToolStripContainer toolStripContainer:
					return new ToolStripContainerController(this, toolStripContainer);
				case MenuStrip menuStrip:
					return new MenuStripController(this, menuStrip);
				case ToolStrip toolStrip:
					return new ToolStripController(this, toolStrip);
				case ToolStripButton toolStripButton:
					return new ToolStripButtonController(this, toolStripButton);
				case ToolStripMenuItem toolStripMenuItem:
					return new ToolStripMenuItemController(this, toolStripMenuItem);
				case ToolStripDropDownButton toolStripDropDownButton:
					return new ToolStripDropDownButtonController(this, toolStripDropDownButton);
				case TextBoxBase textBox:
					return new TextBoxBaseController(this, textBox);
				case bool booleanValue:
					return new ValueController(this, booleanValue);
				case string textValue:
					return new ValueController(this, textValue);
				case int integerValue:
					return new ValueController(this, integerValue);
				case double numericValue:
					return new ValueController(this, numericValue);
				case Control control:
					return new ControlController(this, control);
				default:
					return new ObjectController(this, target);
			}
		}
		#endregion

		#region Log
		private void PushLog(string path)
		{
			XmlDocument log = new XmlDocument();
			log.AppendChild(log.CreateElement("log"));
			logDocuments.Push(log);
			logPaths.Push(path);
		}

		/// <summary>
		/// starts a log for the file named by the element's file attribute, relative to the script's folder
		/// </summary>
		internal void PushLogElement(XmlElement logElement)
		{
			PushLog(Path.Combine(ScriptDirectory, logElement.GetAttribute("file")));
		}

		/// <summary>
		/// writes the current log into its file and returns to the log before it
		/// </summary>
		internal void PopLogElement()
		{
			// Both stacks are popped before Save runs, so a failing save still drops the log.
			logDocuments.Pop().Save(logPaths.Pop());
		}

		internal void WriteLog(XmlElement e)
		{
			XmlDocument log = logDocuments.Peek();
			// The element may belong to another document, so it is deep-copied into the log before
			// appending.
			log.DocumentElement.AppendChild(log.ImportNode(e, true));
		}

		internal void AppendElement(XmlElement e)
		{
			WriteLog(e);
		}

		internal void AppendError(Exception exception, XmlElement commandElement)
		{
			AppendError(exception, commandElement.LocalName, commandElement.GetAttribute("id"));
		}

		internal void AppendError(Exception exception, string id)
		{
			AppendError(exception, null, id);
		}

		private void AppendError(Exception exception, string command, string id)
		{
			XmlElement e = logDocuments.Peek().CreateElement("error");
			if (command != null)
				e.SetAttribute("command", command);
			// The id attribute is left out when it is null or empty.
			if (!string.IsNullOrEmpty(id))
				e.SetAttribute("id", id);
			e.InnerText = exception.Message;
			WriteLog(e);
		}

		/// <summary>
		/// returns the exception to throw in place of an inner exception, with a message that tells where it happened
		/// </summary>
		internal Exception Propagate(string message, Exception inner)
		{
			// Keeps the ResolveException type, so callers catching it still catch the wrapped
			// error.
			if (inner is ResolveException)
				return new ResolveException(message, inner);
			return new Exception(message, inner);
		}
		#endregion

		#region Window Stack
		internal bool IsWindowStackElement(XmlElement e)
		{
			return e.LocalName == "window";
		}

		internal void PushWindowStack(XmlElement e)
		{
			windowStack.Push(e);
		}

		internal void PopWindowStack()
		{
			windowStack.Pop();
		}

		internal void SetMessageBoxElement(XmlElement e)
		{
			messageBoxElement = e;
		}

		/// <summary>
		/// runs the commands meant for each form that opened since the last check; a modal dialog's own message loop raises Idle too
		/// </summary>
		private void OnIdle(object sender, EventArgs e)
		{
			// This is a copy of the list, because running a form's commands can open or close
			// forms while this loop runs.
			foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
			{
				if (knownForms.Contains(form))
					continue;
				// The form is recorded before its commands run, so an Idle raised during them does
				// not run the same form again.
				knownForms.Add(form);
				XmlElement windowElement = FindWindowElement(form);
				if (windowElement == null)
				{
					windowElement = messageBoxElement;
					messageBoxElement = null;
				}
				if (windowElement != null)
					new FormController(form, this).Run(windowElement);
			}
		}

		/// <summary>
		/// the window element named after the form's Name or Text, looked for from the innermost command outwards
		/// </summary>
		private XmlElement FindWindowElement(Form form)
		{
			// A Stack enumerates from the most recently pushed element, so inner commands are
			// searched before outer ones.
			foreach (XmlElement commandElement in windowStack)
			{
				// Only direct window children of each command are looked at. The first one
				// matching Name or Text wins.
				foreach (XmlElement windowElement in commandElement.SelectNodes("window"))
				{
					string name = windowElement.GetAttribute("name");
					if (name == form.Name || name == form.Text)
						return windowElement;
				}
			}
			return null;
		}
		#endregion
	}
}
