/*
 * Masks a thread state down to the Unstarted, Stopped, WaitSleepJoin, AbortRequested and Aborted
 * flags, so Running or Background alone yields zero.
 */
using System.Threading;

namespace RendaNia
{
    public static class ThreadUtils
    {
        public static ThreadState CheckThreadState(ThreadState ts)
        {
            return ts & 
                   (ThreadState.Unstarted 
                    | ThreadState.Stopped
                    | ThreadState.WaitSleepJoin
                    | ThreadState.AbortRequested
                    | ThreadState.Aborted
                   );
        }
    }
}
