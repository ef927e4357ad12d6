namespace FxProNS
{
  /// <summary>
  /// An image effect that can be switched off and on as a whole.
  /// </summary>
  public interface INonWaterImageEffect
  {
    bool enabled { get; set; }
  }
}
