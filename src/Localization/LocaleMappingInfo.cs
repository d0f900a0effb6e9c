/*
 * Maps one locale name, From, to another, To.
 */
namespace Peltafen.Compliance.Localization
{
    public class LocaleMappingInfo
    {
        public string From { get; set; }

        public string To { get; set; }
    }
}
