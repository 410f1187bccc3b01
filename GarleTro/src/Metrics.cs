/*
 * Collects metric records in memory and sends them in batches. ReportWithValue turns each call
 * into a string array stamped with server ticks, queues it, and by default also sends an analytics
 * event. A Metrics component's Update starts one looping coroutine; every ten seconds, or sooner
 * when updateMetricsNow is set, it swaps out the queue once the API is loaded and hands the batch
 * to _ReportAPICoRoutine. That coroutine first uploads the batch as a text file through a form
 * POST that is retried until it succeeds, then posts the same records as numbered form fields to
 * the API's track endpoint. Queued records go out only while some Metrics component is updating.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using HTTP;

using UnityEngine;

public class Metrics : MonoBehaviour
{
	private static Queue pendingMetrics = new Queue();
    public static bool updateMetricsNow = false;
    private static int metricsQueueCycleTime = 10;		// seconds
    public static bool sendToGoogle = true;

    bool servicingQueue = false;
	
	private static Log log = Log.GetLog(typeof(Metrics).FullName);

    private static Metrics _singleton = null;
    /// <summary>
    /// Returns the scene's Metrics component, creating a GameObject that carries one when none
    /// exists; the result is cached in _singleton.
    /// </summary>
    public static Metrics instance
    {
        get
        {
            if (_singleton == null)
            {
                _singleton = UnityEngine.Object.FindObjectOfType(typeof(Metrics)) as Metrics;
                log.Trace("Global metrics object found and assigned.");
            }

            if (_singleton == null)
            {
                GameObject _gameObject = new GameObject("Metrics");
                _singleton = _gameObject.AddComponent(typeof(Metrics)) as Metrics;
                log.Trace("Could not locate an Metrics object. \n Metrics was Generated Automaticly.");
            }

            return _singleton;
        }
    }

    public bool allowBrowserLaunch = false;
	
	/*
	 * This is all the initialize code for the class
	 */
	
	void Awake()
	{
		log.Trace("awakening");
	}
	void Start()
	{
		log.Trace("starting");
	}

    
    static long logCounter = 0;
    /// <summary>
    /// Sends the request and polls every 0.1 s until it is done; a network error waits 5 s and
    /// sends again, with no limit on attempts.
    /// </summary>
    IEnumerator _SendToS3OrBust(Request request)
    {
        bool done = false;
        float secondsToWaitWhenNotDone = 0.1f;
        float secondsToWaitOnFailure = 5f;

        while (!done)
        {
        request.Send();

        while (!request.isDone)
        {
        yield return new WaitForSeconds(secondsToWaitWhenNotDone);
        }        

        if(NetworkManager.Singleton.NetworkError(request))
        {            
            yield return new WaitForSeconds(secondsToWaitOnFailure);
        }
        else
        {
            done = true;
        }
        }
    }

    /// <summary>
    /// Builds the diary file for one batch. The key is server name, date, runtime id and a
    /// per-process counter, so the third upload ends in /3.txt. Before server time is known, the
    /// date comes from the client start time under a pending/ prefix. The file has a header
    /// (server, event count, time flag, ticks, version), a --- line, then one line per record.
    /// </summary>
    void _SendToS3Subroutine( Queue messages )
    {
        bool hasServerTime = StartupObject.HaveEstabledServerTime;
        const string DateFormatString = "{0:yyyy-MM-dd}";
        string ServerDate;
        
        if(hasServerTime)
        {
            ServerDate = string.Format(DateFormatString, StartupObject.singleton.serverInitialContactTime);
        }
        else
        {
            ServerDate = "pending/" + string.Format(DateFormatString, StartupObject.ClientStartTime);
        }
        logCounter++;

        string ServerName = RuntimeID.ServerName;

        string s3UploadPath = string.Empty;
        s3UploadPath += ServerName + "/" + ServerDate + "/" + RuntimeID.Get.ToString() + "/" + logCounter + ".txt";


        WWWForm postForm = new WWWForm();
        postForm.AddField("key", s3UploadPath);
        postForm.AddField("AWSAccessKeyId", "<AWS_ACCESS_KEY_ID>");
        postForm.AddField("acl", "private");
        postForm.AddField("policy", "<S3_UPLOAD_POLICY>");
        postForm.AddField("signature", "<S3_POLICY_SIGNATURE>");
        postForm.AddField("Content-Type", "text/plain");
        
        string fullText = string.Empty;
        fullText += "server;" + NetworkManager.apiBaseURL + "\n";
        fullText += "numevents;" + messages.Count + "\n";
        fullText += "serverTimeEstablished;" + hasServerTime + "\n";
        fullText += "timeStamp;" + StartupObject.ServerTime.Ticks + "\n";
        fullText += "version;" + StartupObject.singleton.gitVersionString + "\n";
        fullText += "---\n";

        // Iterating does not dequeue, which leaves the records for _ReportAPICoRoutine; the arrays
        // are rewritten in place, so the later pass sees the same replaced values.
        foreach( object o in messages )
        {
            string[] args = o as string[];
            string s = "null";

            if(args != null)
            {
                for(int i = 0; i < args.Length; i++)
                {
                  if(args[i] != null)
                    {
                      // Semicolons separate fields, so any inside a value become {semicolon}; a
                      // null value becomes the text null, and a null record becomes the line null.
                      args[i] = args[i].Replace(";", "{semicolon}");
                  }
                  else
                  {
                    args[i] = "null";
                  }
                }
                s = string.Join(";", args);
            }

            fullText += s + "\n";
        }

        UTF8Encoding encoding = new UTF8Encoding();
        byte[] contents = encoding.GetBytes(fullText);
        postForm.AddBinaryData("file", contents, "file.txt");

        Request request = new Request( "POST", StartupObject.SetStringFromEnvironment("BLU_METRICS_DIARY_URL", "Metrics diary URL", "https://metrics-diary.example/"), postForm );

        StartCoroutine(_SendToS3OrBust( request ));
    }

	/// <summary>
	/// A null or empty batch ends at once. The diary upload starts before the dequeue loop because
	/// that step reads the queue without emptying it.
	/// </summary>
	IEnumerator _ReportAPICoRoutine( Queue messages )
	{
		if( messages == null ) { yield break; }

        int count = messages.Count;
        if (count < 1) { yield break; }

        _SendToS3Subroutine(messages);
					
		WWWForm form = new WWWForm();
		form.AddField( "numevents", string.Empty + count );		// hoping this doesn't actually use locale
		form.AddField( "bypassauth", "true" );
		form.AddField( "timestamped", "true" );
        form.AddField( "runtimeID", RuntimeID.Get.ToString());
        form.AddField( "elapsedMsec", StartupObject.ElapsedMilliseconds.ToString() );
        if(StartupObject.singleton != null) 
        {
            form.AddField( "version", StartupObject.singleton.gitVersionString );
        }

		// Fields are numbered from 1 in queue order. A record that is not a string array is
		// dequeued without a field, leaving a gap in the numbers while numevents still counts it.
		for( int evnum=1; evnum<=count; ++evnum )
		{
			string[] args = messages.Dequeue() as string[];

			if (args != null)
			{
		        
                for(int i = 0; i < args.Length; i++)
                {
                    if(args[i] != null)
                    {
		              args[i] = args[i].Replace(";", "{semicolon}");
                    }
                    else
                    {
                      args[i] = "null";
                    }
                }

                string message = string.Join(";",args);
                
				form.AddField( "event" + evnum, message );
				form.AddField( "metrics" + evnum, "true" );
			}
		}

        if(count > 0)
        {
			Request request;
			request = new Request( "post", NetworkManager.GetAPIURL( "track" ), form );
			// The response goes only to NetworkError; unlike the diary upload, a failed track post
			// is not retried.
			request.Send ((Request trackRequest) => {
                NetworkManager.Singleton.NetworkError(request);
			});
		}
	}
	
	/// <summary>
	/// Runs for the component's lifetime, restarting a stopwatch each cycle. A non-empty queue is
	/// swapped for a new one before reporting, so records reported in the meantime go into the next
	/// batch. While the API is not loaded, records stay queued.
	/// </summary>
	IEnumerator _RunMetricsQueue()
	{
		log.Trace("Beginning Metrics Queue Loop");
		
		while(true)
		{
            if (updateMetricsNow)
            {
                updateMetricsNow = false;
            }
			Stopwatch lastMetricsStopwatch = new Stopwatch();
            lastMetricsStopwatch.Start();

			if( pendingMetrics.Count > 0 && NetworkManager.Singleton.APILoaded() )
			{
				Queue lastQueue = pendingMetrics;
				pendingMetrics = new Queue();

                StartCoroutine (_ReportAPICoRoutine( lastQueue ));
			}
	
            // Waits in fixed-update steps until ten seconds pass or updateMetricsNow is set; the
            // flag is cleared at the top of the next cycle.
            while(!updateMetricsNow && lastMetricsStopwatch.ElapsedMilliseconds < metricsQueueCycleTime*1000)
	        {
                yield return new WaitForFixedUpdate();		// Flash Cycle
	        }
		}
	}

    void Update()
    {
        // servicingQueue makes each component start the loop only once.
        if (!servicingQueue)
        {
            log.Trace("Starting metrics queue service");
            StartCoroutine(_RunMetricsQueue());
            servicingQueue = true;
        }
    }
	
	/*
	 * ReportWithValue takes a custom value in addition to the module strings.
	 * 
	 * Important: The value must implement a working ToString()
	 */
	
	public static void ReportWithValue( object o, params string[] args )
	{
       // Record layout is server ticks, first arg, value text, remaining args.
       // Report("Exception","JavascriptError","msg") stores [ticks, Exception, "",
       // JavascriptError, msg]. With no args, the first-arg slot is written only when a value
       // exists, so ReportWithValue(null) stores [ticks, ""].
       List<string> metricArgs = new List<string>();
       metricArgs.Add(StartupObject.ServerTime.Ticks.ToString());

       if (args.Length > 0)
       {
           metricArgs.Add(args[0]);
       }
       else if (o != null)
       {
           metricArgs.Add(string.Empty);
       }

       if (o != null)
       {
           metricArgs.Add(o.ToString());
       }
       else
       {
           metricArgs.Add(string.Empty);
       }

        for (int i = 1; i < args.Length; i++)
       {
            metricArgs.Add(args[i]);
       }        

       pendingMetrics.Enqueue(metricArgs.ToArray());

       // The analytics event gets all args in order with the value text appended but no timestamp;
       // metricArgs is reused after its array was already taken for the queue.
       if( sendToGoogle )
       {
           metricArgs.Clear();
           for (int i = 0; i < args.Length; i++)
           {
               metricArgs.Add(args[i]);
           }

           if (o != null)
           {
               metricArgs.Add(o.ToString());
           }

           GoogleAnalytics.Event(metricArgs.ToArray());
       }

	}
	
	
	/*
	 * Report logs data
	 */
	
	public static void Report( params string[] args )
	{
		// Reports with no value, so the value slot holds an empty string.
		ReportWithValue( (string) null, args );
	}
}
