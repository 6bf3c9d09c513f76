/*
 * Pairs a resource category with an integer GenerateWeight, both held in public fields.
 */
namespace SynoMex
{
    public class ResourceClass
    {
        public enum ClassType
        {
            HamburgTop,
            Main,
            Auxiliary,
            Flavour
        }

        public ClassType Type;
        public int GenerateWeight;
    }
}
