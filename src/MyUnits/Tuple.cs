namespace MyUnits
{
    /// <summary>
    /// A pair with settable parts, so a CheckBox can bind First two-way.
    /// </summary>
    public class Tuple<T1, T2>
    {
        public Tuple(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }

        public T1 First { get; set; }
        public T2 Second { get; set; }
    }
}
