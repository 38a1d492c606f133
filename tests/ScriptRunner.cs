using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanveTec.ENController.Tests
{
	/// <summary>
	/// Shows a form built by a test and runs a script against it through the controller, as a host does.
	/// </summary>
	internal static class ScriptRunner
	{
		/// <summary>
		/// writes the script (and any other files, by path relative to the script) into a new folder, runs it
		/// on the form's Shown event, calls check on the form's thread and returns the log's root element
		/// </summary>
		internal static XmlElement Run(Action<Form> build, string script, Action check = null, params string[] files)
		{
			// A fresh folder per run keeps scripts and logs of separate runs apart.
			string folder = Path.Combine(Path.GetTempPath(), "enc-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "script.xml"), script);
			// files holds path and content pairs; an odd trailing entry is ignored.
			for (int i = 0; i + 1 < files.Length; i += 2)
			{
				string path = Path.Combine(folder, files[i]);
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllText(path, files[i + 1]);
			}
			string logPath = Path.Combine(folder, "log.xml");
			Exception failure = null;
			// Windows Forms needs an STA thread running its own message loop, so the form lives on
			// this thread.
			Thread thread = new Thread(() =>
			{
				try
				{
					Form form = new Form();
					form.Name = "mainForm";
					build(form);
					form.Shown += delegate
					{
						// send reaches only the active window: wait until the window manager has activated the form
						for (int i = 0; i < 300 && Form.ActiveForm != form; i++)
						{
							Application.DoEvents();
							Thread.Sleep(10);
						}
						try
						{
							new Controller().Run(Path.Combine(folder, "script.xml"), logPath);
							if (check != null)
								check();
						}
						catch (Exception ex)
						{
							// Exceptions on this thread cannot fail the test directly, so they are
							// kept and rethrown after Join.
							failure = ex;
						}
						// Closing the form ends Application.Run, which lets the thread finish and
						// Join return.
						form.Close();
					};
					Application.Run(form);
				}
				catch (Exception ex)
				{
					failure = ex;
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			// Waits up to 60 seconds; a form that never closes fails the test instead of hanging
			// it.
			Assert.True(thread.Join(60000), "the form did not close");
			if (failure != null)
				throw new Exception("the run failed", failure);
			XmlDocument log = new XmlDocument();
			// The log is read only after the thread has ended, so the controller has finished
			// writing it.
			log.Load(logPath);
			return log.DocumentElement;
		}

		/// <summary>
		/// adds a named control to a parent
		/// </summary>
		internal static T Add<T>(Control parent, T control, string name, string text = null) where T : Control
		{
			control.Name = name;
			if (text != null)
				control.Text = text;
			parent.Controls.Add(control);
			return control;
		}

		/// <summary>
		/// checks that the log holds asserts, all of which passed, and no error
		/// </summary>
		internal static void AllPass(XmlElement log)
		{
			XmlNode error = log.SelectSingleNode("error");
			Assert.True(error == null, error == null ? "" : error.InnerText);
			// Without this check, a script with no asserts would pass trivially.
			Assert.NotEmpty(log.SelectNodes("assert"));
			foreach (XmlElement e in log.SelectNodes("assert"))
				Assert.True(e.InnerText == "pass", "assert " + e.GetAttribute("id") + " failed");
		}
	}
}
