/*
 * Runs queued background jobs on a single worker thread owned by a scene-persistent singleton. The
 * static constructor creates the singleton GameObject in play mode and starts the thread.
 * ScheduleTask appends jobs under a lock on the queue, and the worker drains it in FIFO order
 * every 50 ms until run is cleared.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using UnityEngine;

// derived for your local class and put there your code.
public class IThreadTask
{
    public virtual void DoThreadJob()
    {
    }
}

public class ThreadTasks : MonoBehaviour
{
    private Thread workerThread;

    private volatile bool run;

	private List<IThreadTask> toDo = new List<IThreadTask>();
	
	public static ThreadTasks instance;
	 
	   static ThreadTasks() 
	   {
	   	// The GameObject is created only while the application is playing. Outside play mode
	   	// instance stays null, no thread starts, and ScheduleTask cannot reach a queue.
	   	if(instance == null)
		{
			if(Application.isPlaying)
			{
				instance = new GameObject("ThreadTasks").AddComponent<ThreadTasks>();
				
			}
				
		}
		
		if(instance != null)
	       instance.Init ();
	   }
	
	private void Awake()
	{
		// A second copy is destroyed when a singleton already exists. DontDestroyOnLoad keeps the
		// object across scene loads.
		if (instance != null)
			Destroy (this.gameObject);

		DontDestroyOnLoad (this.gameObject);
	}
	

	void OnDestroy()
	{
		// Clearing run lets the worker leave its loop after its current pass and 50 ms sleep. The
		// thread is not interrupted.
		run = false;
	}

	void OnApplicationQuit()
	{
		// Destroying the object on quit triggers OnDestroy, which stops the worker loop.
		Destroy (gameObject);
	}

	public void Init()
	{
        run = true;
        workerThread = new Thread( Run );
		workerThread.Start();
	}
    
	public void Stop()
	{
         run = false;
	}

	public static void ScheduleTask(IThreadTask task)
	{
        lock (ThreadTasks.instance.toDo)
        {
        	instance.toDo.Add(task);
        }
	}

		
	private void Run()
	{
		
        Debug.Log("ThreadTasks starts");
        while (run)
        {
            try
            {
				// The queue lock is held while jobs execute, so ScheduleTask from any thread
				// blocks until the whole drain finishes. Each job also runs under a lock on
				// itself.
				lock(toDo)
				{
                 
                    while (toDo.Count > 0)
                    {
                    	IThreadTask job = toDo[0];
				        toDo.RemoveAt(0);
						lock( job )
						{
	                        job.DoThreadJob();
						}
					 }
				}
            }
            catch(System.Exception o)
            {
               // An exception from a job ends the current drain. The jobs still queued are kept
               // and run on the next pass.
               Debug.LogException(o);
            }
            
            Thread.Sleep(50);
        }
        Debug.Log("ThreadTasks ends");
    }
    
}
