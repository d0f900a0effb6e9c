using AutoMapper;

namespace Peltafen.Compliance
{
    /// <summary>
    /// AutoMapper configurator of the module; its entities map to the application layer's DTOs there.
    /// </summary>
    internal static class CustomDtoMapper
    {
        public static void CreateMappings(IMapperConfigurationExpression configuration)
        {
        }
    }
}
