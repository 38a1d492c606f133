using System.Windows.Forms;
using System.Xml;

namespace LanveTec.ENController.UI
{
	/// <summary>
	/// Summary description for TabPageController.
	/// </summary>
	class TabPageController : ControlController
	{

		public TabPageController(Controller controller, TabPage tabPage) : base(controller,tabPage)
		{
		}

		public override void Execute(XmlElement commandElement)
		{
			// LocalName ignores any namespace prefix, so "x:select" also matches here. The other
			// controllers compare Name, which keeps the prefix.
			switch(commandElement.LocalName)
			{
				case "select":
				{
					((TabControl)((TabPage)this.Target).Parent).SelectedTab = (TabPage)this.Target;
					return;
				}
			}

			// If Command string is not "select", pass the command to the base class Execute method.
			base.Execute(commandElement);		

		} // end Execute method

		/// <summary>
		/// Inherited description entries are written before the "select" command.
		/// </summary>
		public override void AppendDescription(System.Xml.XmlElement describeElement)
		{
			base.AppendDescription(describeElement);
			XmlDocument ownerDoc = describeElement.OwnerDocument;

			XmlElement commandElement;
			commandElement = (XmlElement)describeElement.AppendChild(ownerDoc.CreateElement("command"));
			commandElement.SetAttribute("name","select");
			commandElement.SetAttribute("description","Selects the current tab page.");
		}
		
	} // end TabPageController class

} // end namespace
