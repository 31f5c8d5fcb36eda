using System.Threading;

namespace GRemote
{
	/// <summary>
	/// Tick counter. Start(interval, limit) counts ticks from 0 every interval ms; OnTick runs at
	/// each tick, and OnTimeout at each tick once CoutFromStart has reached the limit. Events
	/// run on the thread that called Start when it has a message loop (a form's thread), else on
	/// the timer's own thread.
	/// </summary>
	public class cStoper
	{
		public int CoutFromStart;
		public event delegateOnTimerCallback OnTick;
		public event delegateOnTimerCallback OnTimeout;

		private Timer timer;
		private SynchronizationContext context;
		private int limit;
		private int run;

		public void Start(int interval, int limit)
		{
			lock (this)
			{
				Stop();
				this.limit = limit;
				CoutFromStart = 0;
				context = SynchronizationContext.Current;
				int thisRun = run;
				timer = new Timer(delegate
				{
					if (context != null)
						context.Post(delegate { Tick(thisRun); }, null);
					else
						Tick(thisRun);
				}, null, interval, interval);
			}
		}

		public void Stop()
		{
			lock (this)
			{
				// A tick already queued for the old run sees the new run number and is dropped.
				run++;
				if (timer != null)
					timer.Dispose();
				timer = null;
			}
		}

		private void Tick(int thisRun)
		{
			bool timeout;
			lock (this)
			{
				if (thisRun != run)
					return;
				CoutFromStart++;
			}

			if (OnTick != null)
				OnTick();

			lock (this)
				timeout = thisRun == run && CoutFromStart >= limit;

			if (timeout && OnTimeout != null)
				OnTimeout();
		}
	}
}
