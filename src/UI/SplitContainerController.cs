/*
 * Resolves the first path step against the split container itself, then Panel1, then Panel2. It
 * takes the first attempt that does not throw ResolveException and passes any remaining steps to
 * the controller found.
 */
using System.Windows.Forms;

namespace LanveTec.ENController.UI
{
	/// <summary>
	/// Summary description for SplitContainerController.
	/// </summary>
	internal class SplitContainerController : ControlController
	{
		public SplitContainerController(Controller controller, SplitContainer splitContainer) : base(controller, splitContainer) { }
		public override ObjectController Resolve(string path)
		{
			string[] pathComponents = SplitFirstNode(path);
			ObjectController controlController;

			try
			{
				controlController = base.Resolve(pathComponents[0]);
			}
			catch (ResolveException exception)
			{
				try
				{
					// Each panel gets its own controller built from the full path, with this
					// controller as parent.
					controlController = Controller.GetController(path, ((SplitContainer)Target).Panel1, this).Resolve(pathComponents[0]);
				}
				catch (ResolveException)
				{
					try
					{
						controlController = Controller.GetController(path, ((SplitContainer)Target).Panel2, this).Resolve(pathComponents[0]);
					}
					catch (ResolveException)
					{
						// If all three attempts fail, the exception reports the container-level
						// failure, adding the step and the container's Text.
						throw new ResolveException(string.Format("while resolving {0} within {1}, {2}", pathComponents[0], Text, exception.Message), exception);
					}
				}
			}

			if (pathComponents.Length == 1)
				return controlController;
			else
				return controlController.Resolve(pathComponents[1]);
		}
	}
}
