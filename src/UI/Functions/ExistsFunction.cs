using System;
using System.Collections.Generic;
using LanveTec.ENController.UI;

namespace LanveTec.ENController.UI.Functions
{
    /// <summary>
    /// returns TRUE if the reference in the first argument can be resolved. FALSE if the reference can not be resolved.
    /// </summary>
    internal class ExistsFunction : IFormulaFunction
    {
        #region IFormulaFunction Members
        /// <summary>
        ///  evaluate the function
        /// </summary>
        /// <param name="args">the argument list (tokens not yet evaluated)</param>
        /// <param name="sectionCellObject">the "current" ObjectController for the section holding the control the formula controls</param>
        /// <param name="thisObject">the "current" ObjectController of the object the formula controls</param>
        /// <param name="formulaListener">the Controller object with the controlling listeners already in place</param>
        /// <param name="targetValue">the FormulaValue to store the result</param>
        public void ComputeValue(IList<FormulaToken> args, ObjectController sectionCellObject, ObjectController thisObject, Controller formulaListener, FormulaValue targetValue)
        {
            // Argument errors are reported through targetValue.Exception rather than thrown, and
            // no boolean is set.
            if (args == null)
            {
                targetValue.Exception = new ArgumentException("the Exists function requires one argument");
                return;
            }
            if (args.Count != 1)
            {
                targetValue.Exception = new ArgumentException(string.Format("the number of arguments for Exists function ({0}) is not 1", args.Count.ToString()));
                return;
            }

            FormulaValue fv;
            try
            {
                // The token is evaluated here because arguments arrive unevaluated, so resolution
                // happens only inside this try.
                fv = new FormulaValue(args[0], sectionCellObject, thisObject, formulaListener);
                // An unresolved reference can surface either as an exception stored on the value
                // or as a thrown ResolveException; both give FALSE, while any other exception type
                // propagates to the caller.
                if (fv.Exception != null)
                    targetValue.SetBoolean(false);
                else
                    targetValue.SetBoolean(true);
            }
            catch (ResolveException)
            {
                targetValue.SetBoolean(false);
            }
        }

        #endregion
    }
}
