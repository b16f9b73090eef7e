using UnityEngine;

public class TTT : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        print(GG(22073, 61575));
    }

    int GG(int min,int max)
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
        return (long)n * (n + 1) / 2;
    }
}
