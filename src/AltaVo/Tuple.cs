/*
 * Builds a Tuple2 from two values of one type, with T inferred.
 */
namespace AltaVo
{
  public static class Tuple
  {
    public static Tuple2<T> New2<T>(T first, T second)
    {
      return new Tuple2<T>(first, second);
    }
  }
}
