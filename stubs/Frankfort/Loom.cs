// Stand-in for the Frankfort threading asset: MainThreadDispatcher.Init remembers the main thread's
// SynchronizationContext, and Loom.DispatchToMainThread runs work there.
using System;
using System.Threading;
using UnityEngine;

namespace Frankfort.Threading.Internal
{
	public static class MainThreadDispatcher
	{
		internal static SynchronizationContext mainThread;
		internal static Thread thread;

		public static void Init()
		{
			mainThread = SynchronizationContext.Current;
			thread = Thread.CurrentThread;
		}
	}

	public static class Loom
	{
		public static void DispatchToMainThread(Action action, bool waitForExecution = false, bool safeMode = true)
		{
			Action run = () =>
			{
				if (!safeMode) { action(); return; }
				try { action(); }
				catch (Exception e) { Debug.LogException(e); }
			};
			if (waitForExecution && Thread.CurrentThread == MainThreadDispatcher.thread) run();
			else if (waitForExecution) MainThreadDispatcher.mainThread.Send(_ => run(), null);
			else MainThreadDispatcher.mainThread.Post(_ => run(), null);
		}
	}
}
