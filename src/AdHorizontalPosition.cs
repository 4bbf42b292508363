/// <summary>
/// Horizontal placement choices: CENTER_HORIZONTAL (zero), LEFT and RIGHT.
/// </summary>
public enum AdHorizontalPosition
{
	CENTER_HORIZONTAL = 0,
	LEFT = 1,
	RIGHT = 2,
}
