using System.Runtime.InteropServices;
using System.Threading;
using System.ComponentModel;

namespace Win32 {
  /// This class uses the native methods QueryPerformanceCounter and
  ///	QueryPerformanceFrequency to implement a high-performance timer.
	internal class HiPerfTimer {
    private long startTime, stopTime;
    private long freq;

		[DllImport("Kernel32.dll")]
    private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

		[DllImport("Kernel32.dll")]
		private static extern bool QueryPerformanceFrequency(out long lpFrequency);

		/// <summary>
		/// Throws if the system reports no high-resolution counter, so freq is never zero after
		/// construction.
		/// </summary>
		public HiPerfTimer() 
		{
			startTime = 0;
			stopTime  = 0;

      if (QueryPerformanceFrequency(out freq) == false) 
      {
        throw new Win32Exception();
      }
    }

    public void Start()
    {
      // lets do the waiting threads their work
      Thread.Sleep(0);
      
      // The counter is read after the sleep, so time spent yielding is not measured.
      QueryPerformanceCounter(out startTime);
    }

    public void Stop()
    {
      QueryPerformanceCounter(out stopTime);
    }

    /// <summary>
    /// Reads the counter again on every get, so this measures up to now and makes Stop unnecessary.
    /// Ticks divided by frequency: 3,000,000 ticks at 10,000,000 per second gives 0.3.
    /// </summary>
    public double Duration  // in seconds
    {
      get
      {
        QueryPerformanceCounter(out stopTime);
        return (double) (stopTime - startTime) / (double) freq;
      }
    }
  }
}
