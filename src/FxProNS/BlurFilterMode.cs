namespace FxProNS
{
  /// <summary>
  /// Blur kernel: Gaussian switches on GAUSSIAN_KERNEL, Box switches on BOX_KERNEL.
  /// </summary>
  // Order guessed.
  public enum BlurFilterMode
  {
    Gaussian,
    Box
  }
}
