// Stand-in for the console's background injection task engine: views queue work on injections by
// URI; one worker thread looks each live injection up, runs the work, and reports the result on the
// subscribing view's thread. Demoted tasks run after all primary ones.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Mivotor.Torrerix.Data;

namespace Mivotor.Torrerix.ConsoleFramework
{
    public enum InjectionTaskStatus { Completed, Failed, Cancelled }

    public class InjectionTaskResult
    {
        public static readonly InjectionTaskResult Succeeded = new InjectionTaskResult(InjectionTaskStatus.Completed, null);

        public InjectionTaskResult(InjectionTaskStatus status, Exception error) { Status = status; Error = error; }
        public InjectionTaskStatus Status { get; private set; }
        public Exception Error { get; private set; }
    }

    public class InjectionTask
    {
        internal InjectionTask(Uri injectionUri, string channel, object workData, Func<IInjection, InjectionTask, InjectionTaskResult> action, InjectionTaskSubscriber subscriber)
        {
            InjectionUri = injectionUri;
            Channel = channel;
            WorkData = workData;
            Action = action;
            Subscriber = subscriber;
        }

        public Uri InjectionUri { get; private set; }
        public string Channel { get; private set; }
        public object WorkData { get; private set; }
        internal Func<IInjection, InjectionTask, InjectionTaskResult> Action { get; private set; }
        internal InjectionTaskSubscriber Subscriber { get; private set; }
        internal bool Demoted { get; set; }
    }

    /// <summary>Who gets a task's result: the completion runs on the view's thread.</summary>
    public class InjectionTaskSubscriber
    {
        public InjectionTaskSubscriber(Control view, object owner, Action<InjectionTask, InjectionTaskResult> completion)
        {
            View = view;
            Owner = owner;
            Completion = completion;
        }

        public Control View { get; private set; }
        public object Owner { get; private set; }
        public Action<InjectionTask, InjectionTaskResult> Completion { get; private set; }

        internal void Complete(InjectionTask task, InjectionTaskResult result)
        {
            if (Completion == null)
                return;
            if (View != null && View.IsHandleCreated && !View.IsDisposed && View.InvokeRequired)
            {
                try { View.BeginInvoke(Completion, task, result); }
                catch (InvalidOperationException) { }
            }
            else if (View == null || !View.IsDisposed)
                Completion(task, result);
        }
    }

    public class InjectionTaskMaster : IDisposable
    {
        private readonly LinkedList<InjectionTask> m_Queue = new LinkedList<InjectionTask>();
        private readonly object m_Lock = new object();
        private Thread m_Worker;
        private bool m_Disposed;
        private int m_Running;

        /// <summary>Raised each time the last primary task has run, on the thread of that task's view.</summary>
        public event EventHandler PrimaryTasksCompleted;

        public void AddInjectionTask(Uri injectionUri, string channel, object workData, Func<IInjection, InjectionTask, InjectionTaskResult> action, InjectionTaskSubscriber subscriber)
        {
            lock (m_Lock)
            {
                if (m_Disposed)
                    throw new ObjectDisposedException(GetType().Name);
                var task = new InjectionTask(injectionUri, channel, workData, action, subscriber);
                // Primary tasks go before the first demoted one.
                var node = m_Queue.First;
                while (node != null && !node.Value.Demoted)
                    node = node.Next;
                if (node == null) m_Queue.AddLast(task); else m_Queue.AddBefore(node, task);
                if (m_Worker == null)
                {
                    m_Worker = new Thread(Work) { IsBackground = true, Name = "InjectionTaskMaster" };
                    m_Worker.Start();
                }
                Monitor.PulseAll(m_Lock);
            }
        }

        public void RemoveInjectionTasks(IEnumerable<Uri> injectionUris, string channel, IEnumerable<InjectionTaskSubscriber> subscribers)
        {
            RemoveInjectionTasks(injectionUris, channel, null, subscribers);
        }

        public void RemoveInjectionTasks(IEnumerable<Uri> injectionUris, string channel, Func<IInjection, InjectionTask, InjectionTaskResult> action, IEnumerable<InjectionTaskSubscriber> subscribers)
        {
            lock (m_Lock)
                foreach (var task in Matching(injectionUris, channel, subscribers).Where(task => action == null || task.Action == action).ToList())
                    m_Queue.Remove(task);
        }

        /// <summary>Moves the matching queued tasks behind all others.</summary>
        public void DemoteInjectionTasks(IEnumerable<Uri> injectionUris, string channel, IEnumerable<InjectionTaskSubscriber> subscribers)
        {
            lock (m_Lock)
                foreach (var task in Matching(injectionUris, channel, subscribers).ToList())
                {
                    m_Queue.Remove(task);
                    task.Demoted = true;
                    m_Queue.AddLast(task);
                }
        }

        /// <summary>The tasks still queued or running for the injections.</summary>
        public IList<InjectionTask> GetTasks(IEnumerable<Uri> injectionUris)
        {
            lock (m_Lock)
            {
                var uris = new HashSet<Uri>(injectionUris);
                return m_Queue.Where(task => uris.Contains(task.InjectionUri)).ToList();
            }
        }

        /// <summary>True while tasks are queued or running.</summary>
        public bool IsBusy
        {
            get { lock (m_Lock) return m_Queue.Count > 0 || m_Running > 0; }
        }

        // An empty or null channel matches every channel.
        private IEnumerable<InjectionTask> Matching(IEnumerable<Uri> injectionUris, string channel, IEnumerable<InjectionTaskSubscriber> subscribers)
        {
            var subscriberList = subscribers == null ? null : subscribers.ToList();
            var uris = new HashSet<Uri>(injectionUris);
            return m_Queue.Where(task => uris.Contains(task.InjectionUri) &&
                (string.IsNullOrEmpty(channel) || string.Equals(channel, task.Channel, StringComparison.CurrentCultureIgnoreCase)) &&
                (subscriberList == null || subscriberList.Contains(task.Subscriber)));
        }

        private void Work()
        {
            using (var itemCache = new ItemCache())
            {
                ItemCache.Current = itemCache;
                while (true)
                {
                    InjectionTask task;
                    lock (m_Lock)
                    {
                        while (!m_Disposed && m_Queue.Count == 0)
                            Monitor.Wait(m_Lock);
                        if (m_Disposed)
                            return;
                        task = m_Queue.First.Value;
                        m_Queue.RemoveFirst();
                        m_Running++;
                    }

                    InjectionTaskResult result;
                    try
                    {
                        IInjection injection;
                        if (ItemCache.TryGetItem(task.InjectionUri, out injection))
                            result = task.Action(injection, task) ?? InjectionTaskResult.Succeeded;
                        else
                            result = new InjectionTaskResult(InjectionTaskStatus.Failed, new DataException("The injection " + task.InjectionUri + " was not found."));
                    }
                    catch (Exception ex)
                    {
                        result = new InjectionTaskResult(InjectionTaskStatus.Failed, ex);
                    }

                    if (task.Subscriber != null)
                        task.Subscriber.Complete(task, result);

                    bool primaryDone;
                    lock (m_Lock)
                    {
                        m_Running--;
                        primaryDone = !task.Demoted && !m_Queue.Any(queued => !queued.Demoted);
                    }
                    if (primaryDone && PrimaryTasksCompleted != null)
                    {
                        var view = task.Subscriber == null ? null : task.Subscriber.View;
                        EventHandler raise = (sender, e) => PrimaryTasksCompleted?.Invoke(this, EventArgs.Empty);
                        if (view != null && view.IsHandleCreated && !view.IsDisposed)
                        {
                            try { view.BeginInvoke(raise, this, EventArgs.Empty); }
                            catch (InvalidOperationException) { }
                        }
                        else
                            raise(this, EventArgs.Empty);
                    }
                }
            }
        }

        public void Dispose()
        {
            lock (m_Lock)
            {
                m_Disposed = true;
                m_Queue.Clear();
                Monitor.PulseAll(m_Lock);
            }
        }
    }
}
