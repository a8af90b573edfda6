using System.Collections.Generic;

public static class MathX
{
    /// <summary>
    /// 0 to count - 1 in random order (Fisher-Yates).
    /// </summary>
    public static int[] ShuffleIndex(int count)
    {
        int[] index = new int[count];
        for (int i = 0; i < count; i++)
        {
            index[i] = i;
        }
        for (int i = count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            int temp = index[i];
            index[i] = index[j];
            index[j] = temp;
        }
        return index;
    }

    /// <summary>
    /// The smallest id from 0 up that is not in used.
    /// </summary>
    public static int GetUniqueId(List<int> used)
    {
        int id = 0;
        while (used.Contains(id))
        {
            id++;
        }
        return id;
    }
}
