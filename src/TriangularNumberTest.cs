/*
 * Counts the triangular numbers n(n+1)/2 divisible by 3 for n in an inclusive range.
 */
using UnityEngine;

public class TriangularNumberTest : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        print(CountSumsDivisibleByThree(22073, 61575));
    }

    int CountSumsDivisibleByThree(int min,int max)
    {
        int count = 0;
        for (int i = min; i <= max; i++)
        {

            if (sum(i) % 3 == 0)
            {
                count++;
            }
        }
        return count;
    }

    long sum(int n)
    {
        // Casting to long first keeps n·(n+1) from overflowing int; at n = 61575 it is
        // 3,791,542,200.
        return (long)n * (n + 1) / 2;
    }
}
