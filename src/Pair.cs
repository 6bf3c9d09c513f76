/*
 * Mutable generic value pair. Assignment copies it, so edits to a copy stay local.
 */
namespace SynoMex
{
    public struct Pair<T1,T2>
    {
        public Pair(T1 f, T2 s)
        {
            First = f;
            Second = s;
        }

        public T1 First { get; set; }

        public T2 Second { get; set; }
    }
}
