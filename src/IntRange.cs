using UnityEngine;

/// <summary>
/// A whole-number range such as a weapon's damage, set in the item data.
/// </summary>
[System.Serializable]
public struct IntRange
{
    public int min;
    public int max;

    /// <summary>
    /// Both ends can come up: 5 to 8 gives 5, 6, 7 or 8.
    /// </summary>
    public int GetRandomValue()
    {
        return Random.Range(min, max + 1);
    }
}
