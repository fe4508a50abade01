using System;
using System.Diagnostics;

namespace GalraLio.MyGym.Utils
{
    /// <summary>
    /// Times a using block: created at its start, it logs "label: N ms" when disposed.
    /// </summary>
    public sealed class AutoStopWatch : IDisposable
    {
        private readonly string label;
        private readonly Stopwatch watch = Stopwatch.StartNew();

        public AutoStopWatch(string label)
        {
            this.label = label;
        }

        public void Dispose()
        {
            watch.Stop();
            GalraLio.Debug.Log($"{label}: {watch.ElapsedMilliseconds} ms");
        }
    }
}
