using System.Collections.Generic;

public static class Extentions
{
    private static System.Random _random;

    // A fixed seed, so that a level always gets the same building.
    public static void ResetRandom()
    {
        _random = new System.Random(0);
    }

    public static void Shuffle<T>(this List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = _random.Next(i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
    }
}
