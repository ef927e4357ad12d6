namespace FxProNS
{
  /// <summary>
  /// Quality level of the effect chain; lower levels work on smaller textures with fewer samples.
  /// </summary>
  // Order guessed: best first.
  public enum EffectsQuality
  {
    High,
    Normal,
    Fast
  }
}
