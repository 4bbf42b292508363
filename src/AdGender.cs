/// <summary>
/// Gender values, with UNKNOWN as the zero value that default gives.
/// </summary>
public enum AdGender
{
	UNKNOWN = 0,
	MALE = 1,
	FEMALE = 2,
}
