/*
 * Always-true specification, used as the shared All instance that matches every element.
 */
using System;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications
{
    internal sealed class IdentitySpecification<T> : Specification<T>
    {
        public override System.Linq.Expressions.Expression<Func<T, bool>> ToExpression()
        {
            return (x => true);
        }
    }
}
