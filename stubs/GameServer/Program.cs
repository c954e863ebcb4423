// Stand-in for the game's store and ranking HTTP servers.
public static class Program
{
	public static int Main(string[] args)
	{
		return 0;
	}
}
