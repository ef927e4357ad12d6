using System;

namespace AltaVo.Extensions
{
  /// <summary>
  /// functional version of 'with'
  /// </summary>
  public static class FunctionalExtensions
  {
    /// <summary>
    /// Like '.' in herding, moving the 'flock of objects' one step forward
    /// </summary>
    public static TResult Map<TSource, TResult>(this TSource @this, Func<TSource, TResult> func)
    {
      return func(@this);
    }

    /// <summary>
    /// a bypass only for function side effect
    /// </summary>
    public static T Tee<T>(this T @this, Action<T> action)
    {
      action(@this);
      return @this;
    }

    /// <summary>
    /// Turns a multi-argument function into nested one-argument functions. For example, Curry((a,
    /// b) =&gt; a + b)(2)(3) gives 5.
    /// </summary>
    public static Func<T1, Func<T2, T3>> Curry<T1, T2, T3>(Func<T1, T2, T3> function)
    {
      return a => b => function(a, b);
    }
    
    public static Func<T1, Func<T2, Func<T3, T4>>> Curry<T1, T2, T3, T4>(Func<T1, T2, T3, T4> function)
    {
      return a => b => c => function(a, b, c);
    }

    public static Func<T1, Func<T2, Func<T3, Func<T4, T5>>>> Curry<T1, T2, T3, T4, T5>(Func<T1, T2, T3, T4, T5> function)
    {
      return a => b => c => d => function(a, b, c, d);
    }
  }
}
