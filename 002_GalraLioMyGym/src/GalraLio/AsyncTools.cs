using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace GalraLio
{
    /// <summary>
    /// Awaiting in game time: "await 0.5f" (or AsyncTools.GetAwaiter(0.5f)) resumes on the main
    /// thread at the first frame at which that much game time has passed; zero resumes at the next
    /// frame. ToMainThread resumes on the main thread at its next frame, from any thread. The main
    /// thread is the one whose synchronization context the frame loop runs (known from any earlier
    /// await made on it); while none is known, the code continues on a pool thread after that much
    /// real time (at least a millisecond, so a polling loop does not spin).
    /// </summary>
    public static class AsyncTools
    {
        private static SynchronizationContext mainContext;

        public static FrameAwaiter GetAwaiter(this float seconds)
        {
            return new FrameAwaiter(UnityEngine.Time.time + seconds);
        }

        public static FrameAwaiter ToMainThread()
        {
            return new FrameAwaiter(float.MinValue);
        }

        public struct FrameAwaiter : INotifyCompletion
        {
            private readonly float due;

            public FrameAwaiter(float due)
            {
                this.due = due;
            }

            public FrameAwaiter GetAwaiter() => this;

            public bool IsCompleted => false;

            public void GetResult()
            {
            }

            public void OnCompleted(Action continuation)
            {
                if (SynchronizationContext.Current != null) mainContext = SynchronizationContext.Current;
                var context = mainContext;
                if (context == null)
                {
                    var delay = TimeSpan.FromSeconds(Math.Max(0.001, due - UnityEngine.Time.time));
                    Task.Delay(delay).ContinueWith(_ => continuation());
                    return;
                }

                var dueTime = due;
                SendOrPostCallback check = null;
                check = _ =>
                {
                    if (UnityEngine.Time.time >= dueTime) continuation();
                    else context.Post(check, null);
                };
                context.Post(check, null);
            }
        }
    }
}
