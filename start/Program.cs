using System;

/// <summary>
/// The start: dotnet run -- MODE [easy|medium|hard], then one command a line on standard input.
/// </summary>
public static class Program {
	public static int Main(string[] args) {
		if (args.Length < 1 || args.Length > 2 || Array.IndexOf(SceneBuilder.Modes, args[0]) < 0
			|| (args.Length == 2 && Array.IndexOf(new string[] { "easy", "medium", "hard" }, args[1]) < 0)) {
			Console.Error.WriteLine("usage: MODE [easy|medium|hard], MODE one of " + string.Join(", ", SceneBuilder.Modes));
			Console.Error.WriteLine("commands: " + GamePlayer.Commands);
			return 2;
		}
		GamePlayer player = new GamePlayer(args[0], args.Length > 1 ? args[1] : null, Console.Out);
		player.Run(Console.In);
		return 0;
	}
}
