/// <summary>
/// Two orientation choices, HORIZONTAL (zero) and VERTICAL.
/// </summary>
public enum AdOrientation
{
	HORIZONTAL = 0,
	VERTICAL = 1,
}
