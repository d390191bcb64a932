using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>Each test starts from an empty scene and empty PlayerPrefs, in a file of its own.</summary>
	public abstract class World : IDisposable
	{
		readonly string prefsPath = Path.Combine(Path.GetTempPath(), "playerprefs-" + Guid.NewGuid() + ".txt");

		protected World()
		{
			Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", prefsPath);
			PlayerPrefs.Reload();
			Host.Reset();
		}

		public void Dispose()
		{
			Host.Reset();
			File.Delete(prefsPath);
		}
	}
}
