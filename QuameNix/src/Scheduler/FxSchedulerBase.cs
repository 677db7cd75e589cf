using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace QuameNix.Scheduler
{
    /// <summary>
    /// Runs the tasks queued to it on a fixed number of background threads of one priority.
    /// </summary>
    public class FxSchedulerBase : TaskScheduler
    {
        private readonly BlockingCollection<Task> _tasks = new BlockingCollection<Task>();
        private readonly List<Thread> _threads = new List<Thread>();

        public FxSchedulerBase(int threadCount, ThreadPriority priority)
        {
            for (int i = 0; i < threadCount; i++)
            {
                Thread thread = new Thread(() =>
                {
                    // Each worker blocks here waiting for work. Nothing calls CompleteAdding, so
                    // the loop never ends; as background threads they do not keep the process
                    // alive.
                    foreach (Task task in _tasks.GetConsumingEnumerable())
                    {
                        TryExecuteTask(task);
                    }
                })
                { IsBackground = true, Priority = priority };
                _threads.Add(thread);
                thread.Start();
            }
        }

        public override int MaximumConcurrencyLevel => _threads.Count;

        protected override void QueueTask(Task task)
        {
            _tasks.Add(task);
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // A task already queued is left for a worker, since it cannot be taken back out of
            // _tasks; inlining happens only on this scheduler's own threads.
            return !taskWasPreviouslyQueued && _threads.Contains(Thread.CurrentThread) && TryExecuteTask(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return _tasks.ToArray();
        }
    }
}
