/// <summary>
/// Turns ints into strings from a cache of -1 to 998, built on the first call, so repeated score
/// texts reuse one string. For example, 5 sits at index 6; any value outside the range is formatted
/// anew each time.
/// </summary>
public static class ToStringExtensions
{
	// scores a run shows, from -1 (the one below 0) up
	private const int FIRST_CACHED = -1;
	private const int CACHE_SIZE = 1000;
	private static string[] cache;

	public static string ToStringLookup(this int value)
	{
		if (cache == null)
		{
			cache = new string[CACHE_SIZE];
			for (int i = 0; i < CACHE_SIZE; i++)
			{
				cache[i] = (i + FIRST_CACHED).ToString();
			}
		}
		int index = value - FIRST_CACHED;
		if (index >= 0 && index < CACHE_SIZE)
		{
			return cache[index];
		}
		return value.ToString();
	}
}
