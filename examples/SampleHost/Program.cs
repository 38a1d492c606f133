using System;
using System.Windows.Forms;

using LanveTec.ENController;

namespace SampleHost
{
	/// <summary>
	/// A small host application: one form that runs a script through the controller once it is shown.
	/// </summary>
	static class Program
	{
		/// <summary>
		/// SampleHost.exe script.xml log.xml
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Form form = new Form();
			form.Name = "mainForm";
			form.Text = "Sample Host";

			TextBox nameBox = new TextBox();
			nameBox.Name = "nameBox";
			nameBox.SetBounds(10, 10, 200, 20);

			Button greetButton = new Button();
			greetButton.Name = "greetButton";
			greetButton.Text = "Greet";
			greetButton.SetBounds(10, 40, 100, 25);

			Label greetingLabel = new Label();
			greetingLabel.Name = "greetingLabel";
			greetingLabel.SetBounds(10, 75, 200, 20);

			greetButton.Click += delegate { greetingLabel.Text = string.Format("Hello, {0}!", nameBox.Text); };
			form.Controls.AddRange(new Control[] { nameBox, greetButton, greetingLabel });

			form.Shown += delegate
			{
				new Controller().Run(args[0], args[1]);
				form.Close();
			};
			Application.Run(form);
		}
	}
}
