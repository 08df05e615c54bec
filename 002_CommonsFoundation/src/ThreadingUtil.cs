/*
 * Starts threads with optional setup, and polls conditions by sleeping between checks. WaitFor
 * keeps sleeping while the predicate returns true and stops as soon as it returns false or the
 * round limit is reached. Reaching the limit runs the after action, which in the simpler overloads
 * throws.
 */
namespace Commons.Foundation
{
	using System;
	using System.Threading;

	public class ThreadingUtil
	{
		public static Thread RunInSTAThread(ThreadStart threadStart)
		{
			// The apartment state must be set before Start, which RunInThread ensures by running
			// the action first.
			return RunInThread(threadStart, action: thread => thread.SetApartmentState(ApartmentState.STA));
		}

		public static Thread RunInThread(ThreadStart threadStart, string threadName = null, Action<Thread> action = null)
		{
			var thread = new Thread(threadStart);
			if (threadName != null)
			{
				thread.Name = threadName;
			}

			if (action != null)
			{
				// the action is executed before thread is started
				action(thread);
			}
			thread.Start();
			return thread;
		}

		public static void WaitFor(Func<bool> predicate)
		{
			// Polls every 10 ms for at most 500 rounds, about five seconds, and then throws.
			WaitFor(predicate, sleepInterval: 10, timeoutCount: 500, exceptionMessage: null);
		}

		public static void WaitFor(Func<bool> predicate, int sleepInterval, int timeoutCount, string exceptionMessage = null)
		{
			WaitFor(predicate, sleepInterval, timeoutCount, after: () => { throw new ApplicationException(exceptionMessage ?? "Timeout"); }, between: null);
		}

		public static void WaitFor(Func<bool> predicate, int sleepInterval, int timeoutCount, Action after = null, Action between = null)
		{
			int t = 0;
			// With timeoutCount 0 the predicate is never called and after runs at once.
			while (t < timeoutCount && predicate())
			{
				if (between != null)
				{
					between();
				}
				Thread.Sleep(sleepInterval);
				t++;
			}
			// Reaching the limit by itself triggers after. With timeoutCount 2, for example, the
			// predicate runs twice and two sleeps happen before after runs.
			if (t == timeoutCount && after != null)
			{
				after();
			}
		}
	}
}
