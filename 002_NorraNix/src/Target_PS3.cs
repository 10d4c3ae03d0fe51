using System;
using System.Collections.Generic;
using System.Threading;
using Ps3Devkit;

namespace NorraNix
{
  /// <summary>
  /// Runs jobs on PS3 targets one at a time on a worker thread, so that a slow target never holds
  /// up the UI thread; the caller polls IsJobDone and then reads the job's error state. The worker
  /// starts with the first job queued and ends when the queue is empty.
  /// </summary>
  public class Target_PS3 : IDisposable
  {
    /// <summary>
    /// Work for a target; Run throws to report a failure.
    /// </summary>
    public abstract class Job
    {
      public abstract void Run();
    }

    /// <summary>
    /// Reboots the target at ip into exePath with exeParams.
    /// </summary>
    public class Job_Reboot : Job
    {
      private string ip;
      private string exePath;
      private string exeParams;

      public Job_Reboot(string ip, string exePath, string exeParams)
      {
        this.ip = ip;
        this.exePath = exePath;
        this.exeParams = exeParams;
      }

      public override void Run()
      {
        new Ps3Target(ip).Reboot(exePath, exeParams);
      }
    }

    private Queue<Job> jobs = new Queue<Job>();
    private Thread worker;
    private bool disposed;
    private int jobsPending;

    /// <summary>
    /// 0 when the last finished job succeeded, 1 when it failed.
    /// </summary>
    public int JobErrorState { get; private set; }

    /// <summary>
    /// Why the last finished job failed; empty when it succeeded.
    /// </summary>
    public string JobErrorMessage { get; private set; }

    /// <summary>
    /// Queues a job; false (with the reason in info) once the queue is disposed.
    /// </summary>
    public bool AddJob(Job job, out string info)
    {
      lock (jobs)
      {
        if (disposed)
        {
          info = "PS3 target link closed";
          return false;
        }
        jobs.Enqueue(job);
        jobsPending++;
        if (worker == null)
        {
          worker = new Thread(WorkerLoop);
          worker.IsBackground = true;
          worker.Start();
        }
      }
      info = string.Empty;
      return true;
    }

    /// <summary>
    /// True when every queued job has finished.
    /// </summary>
    public bool IsJobDone()
    {
      lock (jobs)
      {
        return jobsPending == 0;
      }
    }

    private void WorkerLoop()
    {
      while (true)
      {
        Job job;
        lock (jobs)
        {
          if (jobs.Count == 0 || disposed)
          {
            worker = null;
            return;
          }
          job = jobs.Dequeue();
        }
        int errorState = 0;
        string errorMessage = string.Empty;
        try
        {
          job.Run();
        }
        catch (Exception ex)
        {
          errorState = 1;
          errorMessage = ex.Message;
        }
        lock (jobs)
        {
          JobErrorState = errorState;
          JobErrorMessage = errorMessage;
          jobsPending--;
        }
      }
    }

    public void Dispose()
    {
      lock (jobs)
      {
        disposed = true;
        jobs.Clear();
        jobsPending = 0;
      }
    }
  }
}
