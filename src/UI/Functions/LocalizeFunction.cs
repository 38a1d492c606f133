/*
 * Evaluates one formula argument, turns the result into text and replaces every period with the
 * current thread culture's decimal separator. For example, "3.14" becomes "3,14" under a culture
 * whose separator is a comma. Errors are never thrown; they are stored in targetValue.Exception,
 * and the method returns early.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace LanveTec.ENController.UI.Functions
{
    internal class LocalizeFunction : IFormulaFunction
    {
        #region IFormulaFunction Members

        public void ComputeValue(IList<FormulaToken> args, ObjectController sectionCellObject, ObjectController thisObject, Controller formulaListener, FormulaValue targetValue)
        {
			if(args == null)
			{
				targetValue.Exception = new ArgumentException("the Localize function requires one argument");
				return;
			}
			// Any count other than one is rejected, including zero.
			if(args.Count != 1)
			{
				targetValue.Exception = new ArgumentException(String.Format("the number of arguments for Localize function ({0}) is not 1", args.Count.ToString()));
				return;
			}

			FormulaValue fv = new FormulaValue(args[0], sectionCellObject, thisObject, formulaListener);
			// An evaluation error in the argument is passed on unchanged as the function's own
			// result.
			if(fv.Exception != null)
			{
				targetValue.Exception = fv.Exception;
				return;
			}
			fv.ConvertToString(fv.PropertyType);
			string value = NonNull.NonNullString(fv.Value);
			// Every period is replaced, not only the last one, so "1.000.5" becomes "1,000,5".
			value = value.Replace(".", Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator);
			targetValue.SetString(value);
        }

        #endregion
    }
}
