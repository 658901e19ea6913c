// The start: boots the game at "Black" (LoadScript sends play on to the title) and reads typed commands
// from standard input until quit or its end.
using System;

public static class Program {

	public static void Main() {
		Scenes.Boot();
		string line;
		while (null != (line = Console.ReadLine())) {
			if (Console.IsInputRedirected) {
				Console.WriteLine("> " + line);
			}
			if (!Host.Run(line)) {
				break;
			}
		}
	}
}
