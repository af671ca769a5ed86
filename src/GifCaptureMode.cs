/// <summary>
/// Chooses between two capture-size modes, ratio or pixel; Ratio is the zero value and so the
/// default.
/// </summary>
public enum GifCaptureMode
{
	Ratio,
	Pixel,
}
