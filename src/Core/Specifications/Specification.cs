/*
 * Base for predicates exposed as expression trees; All is one shared instance per type argument,
 * compared by reference.
 */
using System;
using System.Linq.Expressions;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications
{
    internal abstract class Specification<T>
    {
        public static readonly Specification<T> All = new IdentitySpecification<T>();

        public abstract Expression<Func<T, bool>> ToExpression();
    }
}
