/*
 * Mutable reference-type pair of two untyped objects. Readers cast First and Second back to their
 * real types.
 */
namespace SynoMex
{
    public class ObjectPair
    {
        public ObjectPair(object first, object second)
        {
            First = first;
            Second = second;
        }

        public object First { get; set; }
        public object Second { get; set; }
    }
}
