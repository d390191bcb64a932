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

		protected static void Near(Vector3 expected, Vector3 actual)
		{
			Assert.True((expected - actual).magnitude < 1e-4f, string.Format("{0:F5},{1:F5},{2:F5} != {3:F5},{4:F5},{5:F5}", expected.x, expected.y, expected.z, actual.x, actual.y, actual.z));
		}

		public void Dispose()
		{
			Host.Reset();
			File.Delete(prefsPath);
		}
	}
}
