using System;

namespace LanveTec.ENController.Provider
{
	/**
	<summary>
	Interface that supplies a single simple value to controls that expose a <see
	cref="System.Windows.Automation" /> pattern.
	</summary>
	*/

	public interface IValueProvider
	{
		/**
		<summary>
		Set the value of the control to the specified value.
		</summary>

		<param name="value">The text representation of the value that this provider should supply.</param>
		*/
		void SetValue(String value);

	} // end IValueProvider interface

} // end namespace
