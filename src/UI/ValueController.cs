/*
 * Pairs a value with the property type that interprets it. The typed constructors wrap bool,
 * string, int or double in a new GridValue. Booleans and text set Value. Numbers set both MinValue
 * and MaxValue to the number and Value to its string form.
 */
namespace LanveTec.ENController.UI
{
	/// <summary> 
	/// A class to control 
	/// </summary>
	internal class ValueController: ObjectController
	{
		IPropertyType propertyType;

		/// <summary>
		/// The given property type is stored as is and is not checked against the target.
		/// </summary>
		internal ValueController(Controller controller, object target, IPropertyType propertyType):
			base(controller, target)
		{
			this.propertyType = propertyType;
		}

		internal ValueController(Controller controller, bool target):
			base(controller, new GridValue(new BooleanPropertyType()))
		{
			GridValue gv = (GridValue)Target;
			propertyType = gv.PropertyType;
			gv.BooleanValue = target;
		}
		
		internal ValueController(Controller controller, string target):
			base(controller, new GridValue(new TextPropertyType()))
		{
			GridValue gv = (GridValue)Target;
			propertyType = gv.PropertyType;
			// A null or empty string leaves the GridValue without a value, because the Value
			// setter ignores both while Value is still null.
			gv.Value = target;
		}

		internal ValueController(Controller controller, int target):
			base(controller, new GridValue(new NumericPropertyType()))
		{
			GridValue gv = (GridValue)Target;
			propertyType = gv.PropertyType;
			gv.MinValue = target;
			gv.MaxValue = target;
			gv.Value = target.ToString();
		}

		internal ValueController(Controller controller, double target):
			base(controller, new GridValue(new NumericPropertyType()))
		{
			GridValue gv = (GridValue)Target;
			propertyType = gv.PropertyType;
			gv.MinValue = target;
			gv.MaxValue = target;
			// ToString uses the current culture, so 1.5 may become "1,5".
			gv.Value = target.ToString();
		}

		internal IPropertyType PropertyType
		{
			get { return propertyType; }
		}
	}
}
