/*
 * Holds no state or behaviour beyond a public parameterless constructor.
 */
namespace LanveTec.ENController.UI
{
	class TabControlController
	{
		public TabControlController()
		{
		}
	}
}
