namespace AltaVo
{
  /// <summary>
  /// Two values of the same type.
  /// </summary>
  public struct Tuple2<T>
  {
    public T First;
    public T Second;

    public Tuple2(T first, T second)
    {
      First = first;
      Second = second;
    }

    /// <summary>
    /// Both values left at their default, for example two nulls.
    /// </summary>
    public static Tuple2<T> Default
    {
      get { return new Tuple2<T>(default(T), default(T)); }
    }
  }
}
