/// <summary>
/// Allocates arrays whose slots each get a fresh default-constructed instance, so class-typed
/// elements start non-null, and disposes every element of an array.
/// </summary>
internal static class Arrays
{
    public static T[] NewArray<T>(int length) where T : new()
    {
        var array = new T[length];
        for (int i = 0; i < length; i++)
        {
            array[i] = new T();
        }
        return array;
    }

    public static T[] NewArray<T>(uint length) where T : new()
    {
        var array = new T[length];
        for (uint i = 0; i < length; i++)
        {
            array[i] = new T();
        }
        return array;
    }

    /// <summary>
    /// Builds a jagged array, not a rectangular one: each of the length1 rows is its own array of
    /// length2 new elements.
    /// </summary>
    public static T[][] NewArray<T>(int length1, int length2) where T : new()
    {
        var array = new T[length1][];
        for (int i = 0; i < length1; i++)
        {
            array[i] = NewArray<T>(length2);
        }
        return array;
    }

    public static void DeleteArray<T>(T[] array) where T : System.IDisposable
    {
        foreach (var t in array)
        {
            // The ?. skips null slots, so a partly filled array can be passed.
            t?.Dispose();
        }
    }
}
