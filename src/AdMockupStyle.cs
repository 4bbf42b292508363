/// <summary>
/// Two style choices, DARK (zero) and LIGHT.
/// </summary>
public enum AdMockupStyle
{
	DARK = 0,
	LIGHT = 1,
}
