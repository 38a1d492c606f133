/*
 * Each test builds a form through a setup delegate that adds named controls with ScriptRunner.Add,
 * runs an XML script against it with ScriptRunner.Run, and reads the returned log element by
 * XPath. Commands that carry an id are found in the log by that id. Faulty commands show up as
 * error elements, usually with a command attribute, and the tests check that later commands still
 * run. ProviderLabel gives a control whose Text changes visibly under invoke, setValue and
 * invokeMethod.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using LanveTec.ENController.Provider;
using Xunit;

namespace LanveTec.ENController.Tests
{
	/// <summary>
	/// A control of the host that offers the provider interfaces and a slow method.
	/// </summary>
	public class ProviderLabel : Label, IInvokeProvider, IValueProvider
	{
		public void Invoke()
		{
			Text = "invoked";
		}

		/// <summary>
		/// The "value " prefix shows that setValue went through this method: setting 7 yields
		/// 'value 7', not a plain '7'.
		/// </summary>
		public void SetValue(string value)
		{
			Text = "value " + value;
		}

		/// <summary>
		/// Blocks for 300 ms, which TimesTheScript uses as the lower bound for its first timestamp.
		/// </summary>
		public void Wait()
		{
			Thread.Sleep(300);
		}
	}

	/// <summary>
	/// Running a script, paths, describe, assert, timestamps, logs, imports and acting on any object.
	/// </summary>
	public class ScriptTests
	{
		private static void AddBox(Form form)
		{
			ScriptRunner.Add(form, new TextBox(), "box");
		}

		[Fact]
		public void RunsScriptAndLogsErrors()
		{
			// The root here is <test>, with the assert placed outside <script>; the bogus command
			// must log an error with command="bogus" and the assert must still pass.
			XmlElement log = ScriptRunner.Run(AddBox, @"<test>
	<script>
		<control path='box'><setValue>abc</setValue></control>
		<bogus id='b'/>
	</script>
	<assert id='a'>{box/@Text} = ""abc""</assert>
</test>");
			Assert.Equal("bogus", ((XmlElement)log.SelectSingleNode("error[@id='b']")).GetAttribute("command"));
			Assert.Equal("pass", log.SelectSingleNode("assert[@id='a']").InnerText);
		}

		[Fact]
		public void ResolvesPaths()
		{
			XmlElement log = ScriptRunner.Run(form =>
			{
				Panel panel = ScriptRunner.Add(form, new Panel(), "panel");
				GroupBox group = ScriptRunner.Add(panel, new GroupBox(), "group", "Group Box");
				// The name "a/b" contains a slash, so the script paths escape it as a\/b; the
				// fourth argument sets Text. The asserts expect a segment to match by name or by
				// type, with a bracket holding either text or name, and @Controls to take an index
				// or a name. The object element is expected to give a base for relative paths.
				ScriptRunner.Add(group, new TextBox(), "a/b", "x");
			}, @"<script>
	<assert id='name'>{panel/group/a\/b/@Text} = ""x""</assert>
	<assert id='type'>{Panel/GroupBox[Group Box]/TextBox[a\/b]/@Text} = ""x"" AND {Panel/GroupBox/TextBox/@Text} = ""x""</assert>
	<assert id='default'>{group/@Name} = ""group""</assert>
	<assert id='index'>{@Controls[0]/@Name} = ""panel"" AND {panel/@Controls[group]/@Text} = ""Group Box""</assert>
	<object path='panel/group'><assert id='relative'>{@Controls[0]/@Text} = ""x""</assert></object>
</script>");
			ScriptRunner.AllPass(log);
		}

		[Fact]
		public void DescribesObjects()
		{
			XmlElement log = ScriptRunner.Run(form =>
			{
				ScriptRunner.Add(ScriptRunner.Add(form, new Panel(), "panel"), new Button(), "go", "Go");
			}, @"<script>
	<control path='panel'><describe id='panel'/></control>
	<control path='panel/go'><describe id='go'/></control>
</script>");
			// Describe is expected to list properties, child elements with name, type and text,
			// and the commands the target accepts.
			Assert.NotNull(log.SelectSingleNode("describe[@id='panel']/property[@name='Controls']"));
			Assert.NotNull(log.SelectSingleNode("describe[@id='panel']/element[@name='go' and @type='Button' and @text='Go']"));
			Assert.NotNull(log.SelectSingleNode("describe[@id='go']/command[@name='invoke']"));
			Assert.NotNull(log.SelectSingleNode("describe[@id='go']/command[@name='assert']"));
		}

		[Fact]
		public void AssertsFormulas()
		{
			XmlElement log = ScriptRunner.Run(AddBox, @"<script>
	<control path='box'><setValue>abc</setValue></control>
	<assert id='pass'>{box/@Text} = 'abc' AND {box/@TextLength} * 2 = 6 AND NOT {box/@ReadOnly}</assert>
	<assert id='fail'>{box/@Text} = 'abd'</assert>
	<assert id='error'>{box/@Text} = = 'abc'</assert>
</script>");
			Assert.Equal("pass", log.SelectSingleNode("assert[@id='pass']").InnerText);
			Assert.Equal("fail", log.SelectSingleNode("assert[@id='fail']").InnerText);
			Assert.NotNull(log.SelectSingleNode("error[@id='error']"));
		}

		[Fact]
		public void TimesTheScript()
		{
			XmlElement log = ScriptRunner.Run(form =>
			{
				ScriptRunner.Add(form, new ProviderLabel(), "slow");
			}, @"<script>
	<control path='slow'><invokeMethod name='Wait'/></control>
	<timestamp id='first'/>
	<resetTimestamp id='reset'/>
	<timestamp id='second'/>
</script>");
			string first = log.SelectSingleNode("timestamp[@id='first']").InnerText;
			// Five integer digits, a dot and four decimals; after the 300 ms Wait a reading looks
			// like 00000.3012.
			Assert.Matches(@"^\d{5}\.\d{4}$", first);
			Assert.NotNull(log.SelectSingleNode("resetTimestamp[@id='reset']"));
			Assert.True(double.Parse(first) >= 0.3);
			// After resetTimestamp the clock restarts, so the second reading is expected to be
			// under the 300 ms already spent.
			Assert.True(double.Parse(log.SelectSingleNode("timestamp[@id='second']").InnerText) < 0.3);
		}

		[Fact]
		public void LogsToAnotherFile()
		{
			XmlElement log = ScriptRunner.Run(AddBox, @"<script>
	<log file='other.xml'><assert id='inner'>TRUE</assert></log>
	<assert id='outer'>TRUE</assert>
</script>");
			XmlDocument other = new XmlDocument();
			// other.xml is looked up in the folder of the log's own file; the inner assert must be
			// written only there.
			other.Load(Path.Combine(Path.GetDirectoryName(new Uri(log.BaseURI).LocalPath), "other.xml"));
			Assert.Equal("pass", other.SelectSingleNode("log/assert[@id='inner']").InnerText);
			Assert.Null(log.SelectSingleNode("assert[@id='inner']"));
			Assert.NotNull(log.SelectSingleNode("assert[@id='outer']"));
		}

		[Fact]
		public void ImportsScriptsFromSubfolders()
		{
			// The trailing arguments pair a relative file path with its XML content. 'sub/first'
			// has no extension, and the nested 'deeper/second.xml' is resolved below sub. Only
			// 'missing/none' is expected to log an error.
			XmlElement log = ScriptRunner.Run(AddBox, @"<script>
	<import path='missing/none'/>
	<import path='sub/first'/>
	<assert id='after'>{box/@Text} = 'imported'</assert>
</script>", null,
				"sub/first.xml", "<script><control path='box'><setValue>imported</setValue></control><import path='deeper/second.xml'/></script>",
				"sub/deeper/second.xml", "<script><assert id='second'>{box/@Text} = 'imported'</assert></script>");
			Assert.Single(log.SelectNodes("error[@command='import']"));
			// The import error is removed so AllPass sees only the 'after' and 'second' asserts.
			log.RemoveChild(log.SelectSingleNode("error"));
			ScriptRunner.AllPass(log);
			Assert.Equal(2, log.SelectNodes("assert").Count);
		}

		[Fact]
		public void ActsOnAnyObject()
		{
			// The box is cleared after 'old' is set, so the sent keys 'ab' and 'cd' must be the
			// only text in it.
			XmlElement log = ScriptRunner.Run(form =>
			{
				AddBox(form);
				ScriptRunner.Add(form, new ProviderLabel(), "provider");
			}, @"<script>
	<control path='provider'><invoke/></control>
	<assert id='invoke'>{provider/@Text} = 'invoked'</assert>
	<control path='provider'><setValue>7</setValue></control>
	<assert id='setValue'>{provider/@Text} = 'value 7'</assert>
	<control path='box'><setValue>old</setValue><invokeMethod name='Clear'/></control>
	<send keys='ab'/>
	<doEvents/>
	<send wait='cd'/>
	<assert id='send'>{box/@Text} = 'abcd'</assert>
</script>");
			ScriptRunner.AllPass(log);
		}

		[Fact]
		public void LogsHarmlessMistakesAndGoesOn()
		{
			// Each of the first nine commands is faulty, and their errors must appear in script
			// order with the listed command attribute. The object with setValue logs under
			// "setValue", and invoke on the TextBox logs under "invoke".
			XmlElement log = ScriptRunner.Run(AddBox, @"<script>
	<control/>
	<control path='missing'/>
	<unknown/>
	<send/>
	<invokeMethod/>
	<invokeMethod name='NoSuchMethod'/>
	<control path='box'><invoke/></control>
	<object path='@Name'><setValue>x</setValue></object>
	<menu path='File'/>
	<assert id='formula'>1 +</assert>
	<assert id='last'>TRUE</assert>
</script>");
			string[] commands = { "control", "control", "unknown", "send", "invokeMethod", "invokeMethod", "invoke", "setValue", "menu" };
			XmlNodeList errors = log.SelectNodes("error[@command]");
			Assert.Equal(commands.Length, errors.Count);
			for (int i = 0; i < commands.Length; i++)
				Assert.Equal(commands[i], ((XmlElement)errors[i]).GetAttribute("command"));
			Assert.StartsWith("path property is not specified", errors[0].InnerText);
			Assert.Equal("the form \"mainForm\" does not contain a menu strip", errors[8].InnerText);
			// The formula error is matched by id, because it is not among the nine errors that
			// carry a command attribute.
			Assert.NotNull(log.SelectSingleNode("error[@id='formula']"));
			Assert.Equal("pass", log.SelectSingleNode("assert[@id='last']").InnerText);
		}
	}
}
