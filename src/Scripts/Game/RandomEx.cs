using System.Collections.Generic;

public static class RandomEx
{
    /// <summary>
    /// A random element, or the default value when the list is empty.
    /// </summary>
    public static T FromArray<T>(this IList<T> list)
    {
        return list.Count == 0 ? default(T) : list[MyRandom.Range(0, list.Count)];
    }

    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = MyRandom.Range(0, i + 1);
            T t = list[i];
            list[i] = list[j];
            list[j] = t;
        }
    }
}
