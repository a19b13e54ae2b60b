/*
 * Adds an And combinator for specifications that skips combining when either side is the shared
 * All instance.
 */
namespace NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications
{
    internal static class SpecificationLogicalOperationsExtensions
    {
        public static Specification<T> And<T>(this Specification<T> leftSpecification,
            Specification<T> rightSpecification)
        {
            // This is a reference comparison: All combined with X returns X itself, and All
            // combined with All returns All.
            if (leftSpecification == Specification<T>.All)
            {
                return rightSpecification;
            }

            if (rightSpecification == Specification<T>.All)
            {
                return leftSpecification;
            }

            return new AndSpecification<T>(leftSpecification, rightSpecification);
        }
    }
}
