using UnityEngine;

namespace FxProNS
{
  public static class ArrayExtensions
  {
    /// <summary>
    /// The value nearest to the given one, the first of them on a tie; for example 7 in
    /// {1, 3, 5, 11} gives 5.
    /// </summary>
    public static int ClosestTo(this int[] values, int value)
    {
      var closest = values[0];
      foreach (var v in values)
      {
        if (Mathf.Abs(v - value) < Mathf.Abs(closest - value))
          closest = v;
      }
      return closest;
    }
  }
}
