/*
 * Converts objects between the persistence entry types, the domain models, the rule, severity,
 * asset and alarm types, and the request and response models. It builds one AutoMapper
 * configuration when the coordinator is constructed and routes every Map call through the IMapper
 * created from it. MEF exports the class under IMappingCoordinator with a shared creation policy,
 * so a container hands out a single instance and builds the configuration once. Most pairs are
 * mapped in both directions, and a type pair with no CreateMap here makes AutoMapper throw at the
 * Map call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using AutoMapper;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.AppServices.Models;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Core.Model;
using NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Http;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;
using DomainCalibrationStatus = NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Model.CalibrationStatus;
using DtoCalibrationStatus = NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects.CalibrationStatus;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Mappers
{
    [Export(typeof(IMappingCoordinator))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class MappingCoordinator : IMappingCoordinator
    {
        /// <summary>
        /// Built once in the constructor and read-only afterwards; subclasses can reach it
        /// directly.
        /// </summary>
        protected readonly IMapper Mapper;

        public MappingCoordinator()
        {
            // All maps are registered inside InitializeMapping before CreateMapper runs, and the
            // mapper is created from the configuration as it stands at that point.
            MapperConfiguration configuration = InitializeMapping();
            Mapper = configuration.CreateMapper();
        }

        private MapperConfiguration InitializeMapping()
        {
            return new MapperConfiguration(cfg =>
            {
                // No map reads a source method; this also keeps AutoMapper 10 from binding the generic
                // Enumerable methods that newer .NET adds, which it cannot close over these types.
                cfg.ShouldMapMethod = method => false;
                // Storage entries and domain models map both ways by matching member names.
                cfg.CreateMap<Persistence.Model.CalibrationRuleEntry, CalibrationRuleDomainModel>();
                cfg.CreateMap<CalibrationRuleDomainModel, Persistence.Model.CalibrationRuleEntry>();
                cfg.CreateMap<Persistence.Model.CalibrationSeverityEntry, CalibrationSeverityDomainModel>();
                cfg.CreateMap<CalibrationSeverityDomainModel, Persistence.Model.CalibrationSeverityEntry>();
                cfg.CreateMap<CalibrationRuleDomainModel, CalibrationRule>();
                cfg.CreateMap<CalibrationRule, CalibrationRuleDomainModel>();
                cfg.CreateMap<CalibrationSeverityDomainModel, CalibrationSeverity>();
                cfg.CreateMap<CalibrationSeverity, CalibrationSeverityDomainModel>();
                // Asset is only produced from the domain model, with no reverse map, and the
                // AlarmInstance map below relies on this map for its Asset argument.
                cfg.CreateMap<AssetDomainModel, Asset>();
                // AlarmInstance is created through its constructor, with the nested asset, rule
                // and severity mapped by the same configured mapper through the resolution
                // context, so those three maps must stay registered. Properties without an
                // accessible setter are then skipped, so the values passed to the constructor are
                // kept.
                cfg.CreateMap<AlarmInstanceDomainModel, AlarmInstance>().ConstructUsing((source, resolutionContext) => new AlarmInstance(
                    source.State, 
                    resolutionContext.Mapper.Map<AssetDomainModel, Asset>(source.Asset), 
                    resolutionContext.Mapper.Map<CalibrationRuleDomainModel, CalibrationRule>(source.CalibrationRule), 
                    resolutionContext.Mapper.Map<CalibrationSeverityDomainModel, CalibrationSeverity>(source.SeverityLevel)))
                    .IgnoreAllPropertiesWithAnInaccessibleSetter();
                cfg.CreateMap<CalibrationRule, CalibrationRulePutRequestModel>();
                // Id and LastUpdatedTimestamp are not taken from a put request, so a
                // CalibrationRule created by Map keeps whatever its construction gave these two
                // members.
                cfg.CreateMap<CalibrationRulePutRequestModel, CalibrationRule>()
                    .ForMember(rule => rule.Id, opt => opt.Ignore())
                    .ForMember(rule => rule.LastUpdatedTimestamp, opt => opt.Ignore());
                cfg.CreateMap<CalibrationRule, CalibrationRuleModel>();
                // A model with a null LastUpdatedTimestamp gets DateTime.UtcNow at the moment of
                // mapping, while a set value passes through unchanged.
                cfg.CreateMap<CalibrationRuleModel, CalibrationRule>()
                    .ForMember(rule => rule.LastUpdatedTimestamp, opt => opt.MapFrom(ruleModel => ruleModel.LastUpdatedTimestamp ?? DateTime.UtcNow));
                cfg.CreateMap<CalibrationSeverity, CalibrationSeverityModel>();
                cfg.CreateMap<CalibrationSeverityModel, CalibrationSeverity>();
                // Flattens the nested asset model: Id becomes Identifier, and the next external
                // calibration date, system name and MinionId are read from the ExternalCalibration
                // and Location members.
                cfg.CreateMap<AssetModel, AssetDomainModel>()
                    .ForMember(domainModel => domainModel.Identifier, opt => opt.MapFrom(source => source.Id))
                    .ForMember(domainModel => domainModel.NextRecommendedExternalCalibrationDate, opt => opt.MapFrom(source => source.ExternalCalibration.NextRecommendedDate))
                    .ForMember(domainModel => domainModel.SystemName, opt => opt.MapFrom(source => source.Location.SystemName))
                    .ForMember(domainModel => domainModel.MinionId, opt => opt.MapFrom(source => source.Location.MinionId));
                // The two CalibrationStatus types share a name, hence the aliases, and they map
                // both ways.
                cfg.CreateMap<DomainCalibrationStatus, DtoCalibrationStatus>();
                cfg.CreateMap<DtoCalibrationStatus, DomainCalibrationStatus>();
            });
        }

        /// <summary>
        /// Forwards to the shared mapper, so the TSource and TDest pair must have a map registered
        /// above.
        /// </summary>
        public TDest Map<TSource, TDest>(TSource source)
        {
            return Mapper.Map<TSource, TDest>(source);
        }

        /// <summary>
        /// Maps the sequence element by element using the map registered for TSource to TDest, so
        /// no separate collection map is needed.
        /// </summary>
        public IEnumerable<TDest> Map<TSource, TDest>(IEnumerable<TSource> source)
        {
            return Mapper.Map<IEnumerable<TSource>, IEnumerable<TDest>>(source);
        }
    }
}
