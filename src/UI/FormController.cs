/*
 * Lets XML commands drive a Windows Form: menu commands are passed to a menu strip controller,
 * close closes the form, pause waits on a message box, and anything else is handled by the base
 * control controller.
 */
using LanveTec.ENController.Utilities;
using System;
using System.Xml;
using System.Windows.Forms;

namespace LanveTec.ENController.UI
{
	/// <summary>
	/// A controller for a .NET Form.
	/// </summary>
	internal class FormController : ControlController
	{
		private Form form;
		private Controller controller;

		internal FormController(Form form, Controller controller)
			: base(controller, form)
		{
			this.form = form;
			this.controller = controller;
		}

		override public void Execute(XmlElement e)
		{
			switch (e.Name)
			{
				case "menu":
					// Only the form's direct child controls are searched. The whole command goes
					// to a new controller for the first menu strip found, and without one the
					// command fails.
					foreach (Control childControl in form.Controls)
					{
						if (childControl is MenuStrip)
						{
							MenuStripController c = new MenuStripController(
								controller, (MenuStrip)childControl);
							c.Execute(e);
							return;
						}
					}
					throw new InvalidOperationException(
						string.Format("the form \"{0}\" does not contain a menu strip", form.Name));
				case "close":
					form.Close();
					break;
				case "pause":
					// Shows a modal message box, so the command does not return until it is
					// dismissed.
					MessageBox.Show("Pause","Pause");
					break;
				default:
					base.Execute(e);
					break;
			}
		}
	}
}
