using System.Windows.Forms;
using System.Xml;

using Xunit;

namespace LanveTec.ENController.Tests
{
	public class ScriptTests
	{
		[Fact]
		public void RunsScriptAndLogsErrors()
		{
			XmlElement log = ScriptRunner.Run(form =>
			{
				TextBox box = new TextBox();
				box.Name = "box";
				form.Controls.Add(box);
			}, @"<script>
	<control path='box'><setValue>abc</setValue></control>
	<bogus/>
	<assert id='a'>{box/@Text} = ""abc""</assert>
</script>");
			Assert.Equal("bogus", ((XmlElement)log.SelectSingleNode("error")).GetAttribute("command"));
			Assert.Equal("pass", log.SelectSingleNode("assert[@id='a']").InnerText);
		}
	}
}
