using System.Collections.Generic;
using QuataTix.Models.POCO;

namespace QuataTix.Models.BusinessLogic.Helpers
{
    /// <summary>
    /// The PC side of the parameter calculation that follows a change of converter or motor.
    /// </summary>
    public static class CalculationHelper
    {
        /// <summary>
        /// Takes copies of the drive's parameters keyed by the number of their IndexBS and returns
        /// those the PC calculates itself, with limits and value; null would skip the update. The
        /// converter's static parameters give no formula beyond the converter's own Calcpara, so
        /// the list is empty: the update then runs Calcpara and reads the converter's results back.
        /// </summary>
        public static List<ParameterBase> Execute(Dictionary<int, ParameterBase> parameters)
        {
            return new List<ParameterBase>();
        }
    }
}
