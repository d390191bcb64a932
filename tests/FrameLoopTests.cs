/*
 * Checks that an action queued with RunDelayed fires once, between 0.45 s and 0.55 s, and never
 * again.
 */
using GardeVik;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class FrameLoopTests : World
	{
		[Fact]
		public void RunDelayedFiresAfterItsDelayNotBefore()
		{
			var owner = new GameObject("Owner").AddComponent<Transition>();
			int fired = 0;
			owner.RunDelayed(() => fired++, 0.5f);

			Host.Run(0.45f);
			Assert.Equal(0, fired);
			Host.Run(0.1f);
			Assert.Equal(1, fired);
			Host.Run(1f);
			Assert.Equal(1, fired);
		}
	}
}
