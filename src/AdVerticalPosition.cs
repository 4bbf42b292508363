/// <summary>
/// Vertical placement choices: CENTER_VERTICAL (zero), TOP and BOTTOM.
/// </summary>
public enum AdVerticalPosition
{
	CENTER_VERTICAL = 0,
	TOP = 1,
	BOTTOM = 2,
}
