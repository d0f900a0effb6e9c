/*
 * Pairs a name with an identifier and renders them as "Name: Identifier".
 */
namespace Peltafen.Compliance
{
    public class GenericIdentifier
    {
        public string Name { get; }

        public string Identifier { get; }

        public override string ToString()
        {
            return $"{Name}: {Identifier}";
        }
    }
}
