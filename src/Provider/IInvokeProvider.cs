using LanveTec.ENController.UI;

namespace LanveTec.ENController.Provider
{
	/**
	<summary>
	Interface that supplies a single action to controls that expose a <see
	cref="System.Windows.Automation" /> pattern.
	</summary>
	*/

	public interface IInvokeProvider
	{
		/**
		<summary>
		Cause a controller to perform an external action.
		</summary>
		*/
		void Invoke();

	} // end IInvokeProvider interface

} // end namespace
