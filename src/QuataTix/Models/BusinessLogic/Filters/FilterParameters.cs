/*
 * Numerator (B) and denominator (A) coefficient arrays of a filter; replacing an array notifies
 * bindings, but writing a single element does not.
 */
using Caliburn.Micro;

namespace QuataTix.Models.BusinessLogic.Filters
{
    public class FilterParameters : PropertyChangedBase
    {
        private decimal[] _a;
        private decimal[] _b;

        public decimal[] A
        {
            get => _a;
            set => Set(ref _a, value);
        }

        public decimal[] B
        {
            get => _b;
            set => Set(ref _b, value);
        }
    }
}
