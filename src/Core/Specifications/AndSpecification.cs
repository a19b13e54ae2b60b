/*
 * Combines two specifications into one predicate that is true only when both are. The right lambda
 * is invoked with the left lambda's parameter, so the result takes a single parameter. AndAlso
 * short-circuits, so the right part is not evaluated when the left part is false.
 */
using System;
using System.Linq.Expressions;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications
{
    internal sealed class AndSpecification<T> : Specification<T>
    {
        private readonly Specification<T> _left;
        private readonly Specification<T> _right;

        public AndSpecification(Specification<T> left, Specification<T> right)
        {
            _right = right;
            _left = left;
        }

        public override Expression<Func<T, bool>> ToExpression()
        {
            var leftExpression = _left.ToExpression();
            var invokedRightExpression = Expression.Invoke(_right.ToExpression(), leftExpression.Parameters);

            var exprBody = Expression.AndAlso(leftExpression.Body, invokedRightExpression);
            var finalExpr = Expression.Lambda<Func<T, bool>>(exprBody, leftExpression.Parameters);

            return finalExpr;
        }
    }
}
