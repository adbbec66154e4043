using System;

/// <summary>
/// The start: opens the landing scene and runs the engine stand-in's frame loop.
/// </summary>
public static class Program
{
	public static int Main(string[] pArgs)
	{
		Console.WriteLine("The engine stand-in is not in the build yet.");
		return 0;
	}
}
