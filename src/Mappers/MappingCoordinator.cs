/*
 * Turns the service's internal models into SkylineMessageLibrary message objects through
 * AutoMapper. One configuration lists every source and target pair, including the enums and nested
 * types these models hold. The constructor builds one IMapper from that configuration. MEF exports
 * the class as IMappingCoordinator with shared creation, so a container hands out one instance and
 * the configuration is built once.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using AutoMapper;
using NationalInstruments.Skyline.AssetPerformanceManagement.Asset.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Calibration.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Location.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Mappers
{
    [Export(typeof(IMappingCoordinator))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    class MappingCoordinator : IMappingCoordinator
    {
        protected readonly IMapper Mapper;

        public MappingCoordinator()
        {
            // The configuration has to exist before CreateMapper is called. The resulting mapper
            // is kept in a readonly field and serves all later Map calls.
            var configurationProvider = InitializeMapping();
            Mapper = configurationProvider.CreateMapper();
        }

        private MapperConfiguration InitializeMapping()
        {
            return new MapperConfiguration(cfg =>
            {
                // AutoMapper matches members by name. A type therefore appears here when it is
                // mapped itself or sits inside another mapped type, as AssetState does in
                // AssetLocation. A pair that is not listed fails when Map is called.
                cfg.CreateMap<AssetModel, SkylineMessageLibrary.AssetPerformanceManagementMessageObjects.AssetModel>();
                cfg.CreateMap<BusType, SkylineMessageLibrary.AssetPerformanceManagementMessageObjects.BusType>();
                cfg.CreateMap<AssetLocation, SkylineMessageLibrary.AssetPerformanceManagementMessageObjects.AssetLocation>();
                cfg.CreateMap<AssetState, SkylineMessageLibrary.AssetPerformanceManagementMessageObjects.AssetState>();
                cfg.CreateMap<AssetPresenceStatus, SkylineMessageLibrary.AssetPerformanceManagementMessageObjects.AssetPresenceStatus>();
                cfg.CreateMap<SystemConnectionState, SkylineMessageLibrary.AssetPerformanceManagementMessageObjects.SystemConnectionState>();
                cfg.CreateMap<TemperatureSensor, SkylineMessageLibrary.AssetPerformanceManagementMessageObjects.TemperatureSensor>();
                cfg.CreateMap<CalibrationModel, SkylineMessageLibrary.AssetPerformanceManagementMessageObjects.SelfCalibrationModel>();
                // The target's CalibrationOperator has no source member of the same name, so it is
                // filled from Operator explicitly.
                cfg.CreateMap<ExternalCalibrationModel, SkylineMessageLibrary.AssetPerformanceManagementMessageObjects.ExternalCalibrationModel>()
                    .ForMember(dest => dest.CalibrationOperator, opt => opt.MapFrom(source => source.Operator));
                cfg.CreateMap<CalibrationMode, SkylineMessageLibrary.AssetPerformanceManagementMessageObjects.CalibrationMode>();
                cfg.CreateMap<ExternalCalibrationOperator, SkylineMessageLibrary.AssetPerformanceManagementMessageObjects.CalibrationOperator>();
                cfg.CreateMap<CalibrationStatus, SkylineMessageLibrary.AssetPerformanceManagementMessageObjects.CalibrationStatus>();
            });
        }

        public TDest Map<TSource, TDest>(TSource source)
        {
            return Mapper.Map<TSource, TDest>(source);
        }

        /// <summary>
        /// Maps the sequence element by element through the TSource-to-TDest map, so the element
        /// types must be a registered pair.
        /// </summary>
        public IEnumerable<TDest> Map<TSource, TDest>(IEnumerable<TSource> source)
        {
            return Mapper.Map<IEnumerable<TSource>, IEnumerable<TDest>>(source);
        }
    }
}
