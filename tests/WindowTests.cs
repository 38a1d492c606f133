/*
 * Tests commands whose action opens a window and blocks until it closes. A button's Click handler
 * opens either a modal dialog or a message box. A window element nested under the invoking control
 * then acts on the dialog by its Name, and a messageBox element placed before the invoking command
 * answers the box that opens next.
 */
using System.Windows.Forms;
using System.Xml;

using Xunit;

namespace LanveTec.ENController.Tests
{
	/// <summary>
	/// Windows and dialogs that open while a command runs.
	/// </summary>
	public class WindowTests
	{
		[Fact]
		public void RunsWindowElementInModalDialog()
		{
			XmlElement log = ScriptRunner.Run(form =>
			{
				Label answer = ScriptRunner.Add(form, new Label(), "answer");
				ScriptRunner.Add(form, new Button(), "ask").Click += delegate
				{
					Form dialog = new Form();
					dialog.Name = "askDialog";
					TextBox text = ScriptRunner.Add(dialog, new TextBox(), "text");
					Button ok = ScriptRunner.Add(dialog, new Button(), "ok");
					ok.Top = 30;
					ok.DialogResult = DialogResult.OK;
					// The ok button carries DialogResult.OK, so invoking it closes the dialog and
					// the answer label is set only on that path.
					if (dialog.ShowDialog(form) == DialogResult.OK)
						answer.Text = "answer " + text.Text;
				};
			}, @"<script>
	<control path='ask'>
		<invoke/>
		<window name='askDialog'>
			<control path='text'><setValue>42</setValue></control>
			<control path='ok'><invoke/></control>
		</window>
	</control>
	<assert id='answer'>{answer/@Text} = 'answer 42'</assert>
</script>");
			ScriptRunner.AllPass(log);
		}

		[Fact]
		public void AnswersTheNextMessageBox()
		{
			XmlElement log = ScriptRunner.Run(form =>
			{
				Label answer = ScriptRunner.Add(form, new Label(), "answer");
				// The YesNo result's name becomes the label text, so answering with the No button
				// gives 'No'. The second messageBox is never matched by a box, and the script must
				// still pass after pause.
				ScriptRunner.Add(form, new Button(), "ask").Click += delegate { answer.Text = MessageBox.Show("Sure?", "Question", MessageBoxButtons.YesNo).ToString(); };
			}, @"<script>
	<messageBox><control path='Button[No]'><invoke/></control></messageBox>
	<control path='ask'><invoke/></control>
	<assert id='no'>{answer/@Text} = 'No'</assert>
	<messageBox><control path='Button[OK]'><invoke/></control></messageBox>
	<pause/>
	<assert id='afterPause'>TRUE</assert>
</script>");
			ScriptRunner.AllPass(log);
		}
	}
}
