using System.Collections.Generic;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications
{
    /// <summary>
    /// Contract that defines how an instance of the ISpecificationFactory interface should interpret an item of type <typeparamref name="TFilterModel"/> and use it to create a specification for entities of type <typeparamref name="TEntity"/>
    /// </summary>
    /// <typeparam name="TEntity">Entity the generated specifications can be applied to</typeparam>
    /// <typeparam name="TFilterModel">Type that defines how the specification is generated</typeparam>
    internal interface ISpecificationFactory<TEntity, TFilterModel>
    {
        /// <summary>
        /// Create the specifications to filter on the filter model
        /// </summary>
        /// <param name="filter">Filter to apply on returned result</param>
        /// <returns>Returns specifications to filter results with</returns>
        IEnumerable<Specification<TEntity>> CreateSpecifications(TFilterModel filter);
    }
}
