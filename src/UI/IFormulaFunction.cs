using System.Collections.Generic;

namespace LanveTec.ENController.UI
{
    /// <summary>
    /// Implementations such as LocalizeFunction report failure by setting targetValue.Exception and
    /// returning.
    /// </summary>
    internal interface IFormulaFunction
    {
        // method is responsible for updating the value of targetValue so that it's e
		// either normal with a new value or abnormal.
        void ComputeValue(IList<FormulaToken> args, ObjectController sectionCellObject, ObjectController thisObject, Controller formulaListener, FormulaValue targetValue);
    }
}
