/*
 * Shares one System.Random across the program, created on first use unless Seed ran earlier;
 * Seed(int) makes the sequence repeatable.
 */
using System;


public static class RandomNumbers
{
    private static System.Random r;

    // Generates a random number between 0 and Int32.MaxValue
    public static int NextNumber()
    {
        if (r == null)
        {
            Seed();
        }
        return r.Next();
    }

    public static int NextNumber(int ceiling)
    {
        if (r == null)
        {
            Seed();
        }
        // The result is below ceiling and never equal to it.
        return r.Next(ceiling);
    }

    public static void Seed()
    {
        r = new System.Random();
    }

    public static void Seed(int seed)
    {
        r = new System.Random(seed);
    }
}
