/*
 * Measures elapsed time and passes it, with a label, to the optional static Logger. One style
 * hands the caller a running Stopwatch from StartTimer, which LogElapsed stops and reports. The
 * other keys a Stopwatch by the calling method, found in the stack trace, in a shared static
 * dictionary: MarkCallerStart adds the entry and GetCallerElapsed reads and removes it. The
 * InvokeTimed methods wrap one delegate call in that mark/read pair and report the delegate's name
 * or a given prefix. Notify is skipped whenever Logger is null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace App
{
    public static class MethodTimer
    {
        private static ITimedNotifier logger = null;
        private static Dictionary<MethodBase, Stopwatch> methodDurations = new Dictionary<MethodBase, Stopwatch>();
        

        public static ITimedNotifier Logger
        {
            get { return logger; }
            set { logger = value; }
        }
        public static Stopwatch StartTimer()
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            return sw;
        }

        public static void LogElapsed(Stopwatch sw, string prefix)
        {
            sw.Stop();

            // Adds one leading space per 4 ms of the millisecond component (0-999) past 12, not of
            // the total time; at 20 ms the loop runs for i = 12 and 16, giving two spaces.
            for (int i = 12; i < sw.Elapsed.Milliseconds; i += 4) prefix = string.Concat(" ", prefix);


            if (Logger != null)
                Logger.Notify(prefix, sw.Elapsed);
        }

        public static void MarkCallerStart()
        {
            StackTrace st = new StackTrace();
            // Frame 1 is the method that called this one, so timing is keyed by the caller rather
            // than by MarkCallerStart.
            MarkCallerStart(st.GetFrame(1).GetMethod());
        }
        public static TimeSpan GetCallerElapsed()
        {
            StackTrace st = new StackTrace();
            return GetCallerElapsed(st.GetFrame(1).GetMethod());
        }

        public static object InvokeTimed(Delegate method, params object[] param)
        {
            StackTrace st = new StackTrace();
            // The key is the method calling InvokeTimed, so a nested mark by that same method
            // would share this entry.
            MethodBase md = st.GetFrame(1).GetMethod();
            MarkCallerStart(md);
            object res = method.DynamicInvoke(param);
            TimeSpan ts = GetCallerElapsed(md);
            if (Logger != null)
                Logger.Notify(method.Method.Name, ts);
            return res;
            
        }

        public static object InvokeTimedNamed(string prefix, Delegate method, params object[] param)
        {
            StackTrace st = new StackTrace();
            MethodBase md = st.GetFrame(1).GetMethod();
            MarkCallerStart(md);
            object res = method.DynamicInvoke(param);
            TimeSpan ts = GetCallerElapsed(md);
            if (Logger != null)
                Logger.Notify(prefix, ts);
            return res;

        }
        

        /// <summary>
        /// When the method already has an entry, that entry is kept, so a second mark before the
        /// read does not reset its time.
        /// </summary>
        private static void MarkCallerStart(MethodBase method)
        {
            Stopwatch sw = new Stopwatch();
            if (!methodDurations.ContainsKey(method))
            {
                methodDurations.Add(method, sw);
            } 
            sw.Start();
        }

        /// <summary>
        /// The entry is removed, so each mark pairs with a single read; with no entry, an unstarted
        /// Stopwatch gives TimeSpan.Zero.
        /// </summary>
        private static TimeSpan GetCallerElapsed(MethodBase method)
        {
            Stopwatch sw = new Stopwatch();
            if (methodDurations.ContainsKey(method))
            {
                sw = methodDurations[method];
                bool res = methodDurations.Remove(method);
                sw.Stop();
            }
            return sw.Elapsed;
        }
    }
}
