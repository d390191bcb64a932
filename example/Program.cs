// The start of the game, the host's part: registers the two scenes as the build settings list
// them, starts scene 0 and steps the frames, fed by the input script read from standard input.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
	public static class Program
	{
		public static void Main()
		{
			Application.productName = "Galsafen";
			Scenes.Register();
			SceneManager.LoadScene(0);
			string line;
			while ((line = Console.ReadLine()) != null)
				if (!Script.Execute(line.Trim(), Console.Out))
					Console.WriteLine("unknown command: " + line);
		}
	}
}
