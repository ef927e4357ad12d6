namespace FxProNS
{
  /// <summary>
  /// Axes a separable blur runs along; Bidirectional runs horizontally and then vertically.
  /// </summary>
  // Order guessed.
  public enum BlurDirection
  {
    Horizontal,
    Vertical,
    Bidirectional
  }
}
