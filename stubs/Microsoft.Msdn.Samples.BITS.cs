// Stand-in for Microsoft.Msdn.Samples.BITS, the managed wrapper of the Background Intelligent Transfer Service.
// The Windows service is not called: a job's files are downloaded by a thread of this process with
// WebClient, and the jobs last as long as the process.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Threading;

namespace Microsoft.Msdn.Samples.BITS
{
    /// <summary>
    /// Priority of a job.
    /// </summary>
    public enum JobPriority
    {
        FOREGROUND,
        NORMAL
    }

    /// <summary>
    /// State of a job.
    /// </summary>
    public enum JobState
    {
        QUEUED,
        TRANSFERRING,
        SUSPENDED,
        ERROR,
        TRANSFERRED
    }

    /// <summary>
    /// Creates and lists the transfer jobs.
    /// </summary>
    public class Manager
    {
        private static readonly List<Job> jobs = new List<Job>();

        /// <summary>
        /// A new suspended job; after a failed try it waits retryDelay seconds before the next, and
        /// it goes to ERROR once noProgressTimeout seconds pass without progress.
        /// </summary>
        public Job CreateJob(string displayName, string description, long retryDelay, long noProgressTimeout)
        {
            Job job = new Job(displayName, description, retryDelay, noProgressTimeout);
            lock (jobs)
            {
                jobs.Add(job);
            }
            return job;
        }

        /// <summary>
        /// The jobs neither completed nor cancelled.
        /// </summary>
        public JobCollection GetListofJobs()
        {
            lock (jobs)
            {
                return new JobCollection(new List<Job>(jobs));
            }
        }

        internal static void remove(Job job)
        {
            lock (jobs)
            {
                jobs.Remove(job);
            }
        }
    }

    /// <summary>
    /// A list of jobs.
    /// </summary>
    public class JobCollection : ReadOnlyCollection<Job>
    {
        public JobCollection(IList<Job> jobs)
            : base(jobs)
        {
        }
    }

    /// <summary>
    /// Bytes and files of a job.
    /// </summary>
    public class JobProgress
    {
        /// <summary>
        /// Total bytes of the job; ulong.MaxValue while a file's size is unknown.
        /// </summary>
        public ulong BytesTotal { get; private set; }
        /// <summary>
        /// Bytes downloaded so far.
        /// </summary>
        public ulong BytesTransferred { get; private set; }

        /// <summary>
        /// Number of files of the job.
        /// </summary>
        public uint FilesTotal { get; private set; }

        internal JobProgress(ulong bytesTotal, ulong bytesTransferred, uint filesTotal)
        {
            BytesTotal = bytesTotal;
            BytesTransferred = bytesTransferred;
            FilesTotal = filesTotal;
        }
    }

    /// <summary>
    /// Files downloaded together; each is written to a temporary file that Complete renames.
    /// </summary>
    public class Job
    {
        private class JobFile
        {
            public string LocalPath;
            public string RemoteUrl;
            public ulong BytesTotal = ulong.MaxValue;
            public ulong BytesTransferred;
            public bool Done;

            public string TempPath
            {
                get { return LocalPath + ".tmp"; }
            }
        }

        private readonly object sync = new object();
        private readonly List<JobFile> files = new List<JobFile>();
        private readonly List<JobEvents> listeners = new List<JobEvents>();
        private readonly long retryDelay;
        private readonly long noProgressTimeout;
        private volatile JobState state = JobState.SUSPENDED;
        private volatile bool stopped;
        private int errorCount;
        private Thread thread;

        internal Job(string displayName, string description, long retryDelay, long noProgressTimeout)
        {
            DisplayName = displayName;
            Description = description;
            Priority = JobPriority.NORMAL;
            this.retryDelay = retryDelay;
            this.noProgressTimeout = noProgressTimeout;
        }

        /// <summary>
        /// Name of the job.
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// Description of the job.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Priority of the job; NORMAL until set.
        /// </summary>
        public JobPriority Priority { get; set; }

        /// <summary>
        /// SUSPENDED until resumed, then QUEUED, TRANSFERRING and TRANSFERRED or ERROR.
        /// </summary>
        public JobState State
        {
            get { return state; }
        }

        /// <summary>
        /// Failed tries so far.
        /// </summary>
        public int ErrorCount
        {
            get { lock (sync) { return errorCount; } }
        }

        /// <summary>
        /// Bytes and files of the job now.
        /// </summary>
        public JobProgress Progress
        {
            get
            {
                lock (sync)
                {
                    ulong total = 0, transferred = 0;
                    foreach (JobFile file in files)
                    {
                        total = (total == ulong.MaxValue || file.BytesTotal == ulong.MaxValue) ? ulong.MaxValue : total + file.BytesTotal;
                        transferred += file.BytesTransferred;
                    }
                    return new JobProgress(total, transferred, (uint)files.Count);
                }
            }
        }

        /// <summary>
        /// Adds a file to download from remoteUrl to localPath.
        /// </summary>
        public void AddFile(string localPath, string remoteUrl)
        {
            JobFile file = new JobFile();
            file.LocalPath = localPath;
            file.RemoteUrl = remoteUrl;
            lock (sync)
            {
                files.Add(file);
            }
        }

        /// <summary>
        /// Starts or restarts the transfer of a job that is not already under way.
        /// </summary>
        public void ResumeJob()
        {
            lock (sync)
            {
                if (thread != null && thread.IsAlive)
                {
                    return;
                }
                state = JobState.QUEUED;
                thread = new Thread(transfer);
                thread.IsBackground = true;
                thread.Start();
            }
        }

        /// <summary>
        /// Ends the job: the files downloaded whole get their names, the rest are deleted.
        /// </summary>
        public void Complete()
        {
            stopped = true;
            lock (sync)
            {
                foreach (JobFile file in files)
                {
                    if (file.Done)
                    {
                        if (File.Exists(file.LocalPath))
                        {
                            File.Delete(file.LocalPath);
                        }
                        File.Move(file.TempPath, file.LocalPath);
                    }
                    else if (File.Exists(file.TempPath))
                    {
                        File.Delete(file.TempPath);
                    }
                }
            }
            Manager.remove(this);
        }

        /// <summary>
        /// Ends the job and deletes what it downloaded.
        /// </summary>
        public void Cancel()
        {
            stopped = true;
            lock (sync)
            {
                foreach (JobFile file in files)
                {
                    if (File.Exists(file.TempPath))
                    {
                        File.Delete(file.TempPath);
                    }
                }
            }
            Manager.remove(this);
        }

        internal void addListener(JobEvents events)
        {
            lock (sync)
            {
                listeners.Add(events);
            }
        }

        private JobEvents[] listenersNow()
        {
            lock (sync)
            {
                return listeners.ToArray();
            }
        }

        /// <summary>
        /// Downloads the files not yet done. The events are raised before the final state is set,
        /// so a caller that polls State sees what its handlers did.
        /// </summary>
        private void transfer()
        {
            DateTime lastProgress = DateTime.Now;
            foreach (JobFile file in files.ToArray())
            {
                while (!file.Done)
                {
                    try
                    {
                        download(file, ref lastProgress);
                    }
                    catch (Exception)
                    {
                        lock (sync)
                        {
                            errorCount++;
                        }
                        if ((DateTime.Now - lastProgress).TotalSeconds >= noProgressTimeout)
                        {
                            foreach (JobEvents events in listenersNow())
                            {
                                events.raiseError(this);
                            }
                            state = JobState.ERROR;
                            return;
                        }
                        Thread.Sleep(TimeSpan.FromSeconds(retryDelay));
                    }
                    if (stopped)
                    {
                        return;
                    }
                }
            }
            foreach (JobEvents events in listenersNow())
            {
                events.raiseTransferred(this);
            }
            state = JobState.TRANSFERRED;
        }

        private void download(JobFile file, ref DateTime lastProgress)
        {
            using (WebClient client = new WebClient())
            using (Stream source = client.OpenRead(file.RemoteUrl))
            using (FileStream target = File.Create(file.TempPath))
            {
                long length;
                lock (sync)
                {
                    file.BytesTransferred = 0;
                    file.BytesTotal = long.TryParse(client.ResponseHeaders[HttpResponseHeader.ContentLength], out length) ? (ulong)length : ulong.MaxValue;
                }
                state = JobState.TRANSFERRING;

                byte[] buffer = new byte[65536];
                int read;
                while (!stopped && (read = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    target.Write(buffer, 0, read);
                    lock (sync)
                    {
                        file.BytesTransferred += (ulong)read;
                    }
                    lastProgress = DateTime.Now;
                }
                if (!stopped)
                {
                    lock (sync)
                    {
                        file.BytesTotal = file.BytesTransferred;
                        file.Done = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tells of the jobs added to it when they are transferred or fail.
    /// </summary>
    public class JobEvents
    {
        public delegate void JobTransferredEventHandler(object sender, JobEventArgs e);
        public delegate void JobErrorEventHandler(object sender, JobErrorEventArgs e);

        public event JobTransferredEventHandler JobTransferred;
        public event JobErrorEventHandler JobError;

        /// <summary>
        /// Follows the job's events.
        /// </summary>
        public void AddJob(Job job)
        {
            job.addListener(this);
        }

        internal void raiseTransferred(Job job)
        {
            JobTransferredEventHandler handler = JobTransferred;
            if (handler != null)
            {
                handler(this, new JobEventArgs(job));
            }
        }

        internal void raiseError(Job job)
        {
            JobErrorEventHandler handler = JobError;
            if (handler != null)
            {
                handler(this, new JobErrorEventArgs(job));
            }
        }
    }

    /// <summary>
    /// A job that was transferred.
    /// </summary>
    public class JobEventArgs : EventArgs
    {
        public Job Job { get; private set; }

        public string JobName
        {
            get { return Job.DisplayName; }
        }

        public JobEventArgs(Job job)
        {
            Job = job;
        }
    }

    /// <summary>
    /// A job that failed.
    /// </summary>
    public class JobErrorEventArgs : EventArgs
    {
        public Job Job { get; private set; }

        public JobErrorEventArgs(Job job)
        {
            Job = job;
        }
    }
}
