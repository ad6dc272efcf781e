/*
 * Starts the application by running FormMain on an STA thread. It also defines BCThread, a base
 * for classes that run work on one dedicated thread and stop it by setting terminated and
 * interrupting it.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace BelvaTra
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormMain());
        }
    }
}

namespace CalnoTia
{
    public class BCThread
    {
        private Thread thread;
        protected bool terminated = false;

       

        /// <summary>
        /// Swallows ThreadInterruptedException, so an interrupt from stopThread just ends the sleep
        /// early and returns to the caller.
        /// </summary>
        protected void Sleep(int milliseconds)
        {
            try
            {
                Thread.Sleep(milliseconds);
            }
            catch (ThreadInterruptedException)
            { }
        }

        public void runThread(ThreadStart start)
        {
            // Clearing terminated first lets a stopped instance run again. The thread field is
            // replaced, so only the latest thread can be stopped.
            terminated = false;
            thread = new Thread(start);
            thread.Start();
        }

        protected void runThread(ParameterizedThreadStart start, Object param)
        {
            terminated = false;
            thread = new Thread(start);
            thread.Start(param);
        }

        protected void stopThread()
        {
            // Does nothing when already terminated, never started, or when the thread has ended.
            // Otherwise terminated is set before the interrupt, so the woken thread can see it.
            if (!terminated)
            {
                if (thread != null)
                {
                    if (thread.IsAlive)
                    {
                        terminated = true;
                        try
                        {
                            thread.Interrupt();
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("************************************** thread stop end :"+e.Message);
                            Console.WriteLine(e.StackTrace);
                        }
                    }
                }
            }
        }
    }
}
