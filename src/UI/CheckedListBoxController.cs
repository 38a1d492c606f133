/*
 * Keeps the list box controller's behaviour but overrides GetController, so each item is wrapped
 * in a CheckedListBoxItemController holding the box, the item and its index.
 */
using System.Windows.Forms;

namespace LanveTec.ENController.UI
{
	/// <summary>
	/// Summary description for CheckedListBoxController.
	/// </summary>
	internal class CheckedListBoxController : ListBoxController
	{
		public CheckedListBoxController(Controller controller, CheckedListBox checkedListBox)
			: base(controller, checkedListBox)
		{
		}

		protected override ObjectController GetController(object item, int index)
		{
			return new CheckedListBoxItemController(Controller, (CheckedListBox)Target, item, index);
		}
	}
}
