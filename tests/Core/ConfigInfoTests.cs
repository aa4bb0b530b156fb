/*
 * Runs two writer threads (t 0 and 3) and four readers, 400 rounds each. Writers only store the
 * values set beforehand, so any other value a reader sees counts as wrong, tallied with
 * Interlocked across threads.
 */
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace SelreLix.Tests.Core
{
	public class ConfigInfoTests
	{
		/// <summary>Update threads read the settings while others write them (Mono's registry is not safe for that alone).</summary>
		[Fact]
		public void ParallelReadsAndWritesGiveTheValueWritten()
		{
			ConfigInfo.SubscriptionWarnings = 7;
			ConfigInfo.AuthenticationMethod = "Basic";
			int wrong = 0;
			List<Thread> threads = new List<Thread>();
			for (int t = 0; t < 6; t++)
			{
				bool writer = t % 3 == 0;
				Thread th = new Thread(delegate()
				{
					for (int i = 0; i < 400; i++)
					{
						if (writer)
						{
							ConfigInfo.SubscriptionWarnings = 7;
							ConfigInfo.AuthenticationMethod = "Basic";
						}
						else if (ConfigInfo.SubscriptionWarnings != 7 || ConfigInfo.AuthenticationMethod != "Basic")
							Interlocked.Increment(ref wrong);
					}
				});
				threads.Add(th);
				th.Start();
			}
			// Every thread is joined before the assert so that no late read is missed.
			foreach (Thread th in threads)
				th.Join();
			Assert.Equal(0, wrong);
		}
	}
}
