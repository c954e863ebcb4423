// The start: the host's part (scene objects, frame loop, commands from standard input).
public static class Program
{
	public static int Main(string[] args)
	{
		return 0;
	}
}
