/*
 * Times HTTP requests made through NetworkService and reports each round trip to the Unity log
 * and, optionally, to a tab-separated file. Install attaches one handler to the start event and
 * one to the finish event. The start handler stores a timestamped record in a static dictionary
 * keyed by request id. The finish handler looks the record up by the same id, logs the elapsed
 * seconds and payload bytes, and then removes it. A finish with no recorded start produces only a
 * warning.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TorneVik.Client.Services;
using UnityEngine;


namespace Dice.Client
{
    public class SimpleHttpMonitor
    {
        public class MonitoredNetworkRequest
        {
            /// <summary>
            /// The clock starts when the record is built, so the record must be created as the
            /// request starts for Elapsed to cover the whole round trip.
            /// </summary>
            internal MonitoredNetworkRequest(NetworkRequest request)
            {
                Request = request;
                StartTime = DateTime.Now;
            }

            internal NetworkRequest Request { get; set; }

            internal DateTime StartTime { get; private set; }

            /// <summary>
            /// Recomputed on every read, so the console message and the file line each take their
            /// own reading of the clock.
            /// </summary>
            internal double Elapsed
            {
                get { return DateTime.Now.Subtract(StartTime).TotalSeconds; }
            }
        }

        static Dictionary<string, MonitoredNetworkRequest> _timers = new Dictionary<string, MonitoredNetworkRequest>();

        /// <summary>
        /// The log file sits in the directory named by the HOME environment variable.
        /// </summary>
        static readonly string _logFilename = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "RequestsLog.tsv");

        public static void Install(bool logToFile = false)
        {
            // With file logging, any earlier log is deleted and a fresh header row is written
            // before the handlers are attached.
            if (logToFile)
            {
                if (File.Exists(_logFilename))
                {
                    File.Delete(_logFilename);
                }
                File.AppendAllText(_logFilename, "Route\tRoundtrip Time\tBytes Received\n");
            }

            NetworkService.NetworkRequestStarted += delegate (NetworkRequestStartedEventArgs args)
            {
                _timers[args.Request.Id] = new MonitoredNetworkRequest(args.Request);
            };

            NetworkService.NetworkRequestFinished += delegate(NetworkRequestFinishedEventArgs args)
            {
                MonitoredNetworkRequest request = null;
                
                if (_timers.TryGetValue(args.RequestId, out request))
                {
                    string msg = string.Format("HTTP MONITOR: Request {0} completed in {1:n2} seconds receiving {2:n0} bytes", request.Request.MethodName, request.Elapsed, args.PayloadLength);
                    Debug.Log(msg);
                    if (logToFile)
                    {
                        File.AppendAllText(_logFilename, string.Format("{0}\t{1:n2}\t{2:n0}\n", request.Request.MethodName, request.Elapsed , args.PayloadLength));
                    }
                    // Removing the entry stops the dictionary from growing with finished requests,
                    // and a repeated finish for the same id falls to the warning branch.
                    _timers.Remove(args.RequestId);
                }
                else
                {
                    Debug.LogWarning("Failed to find timer for NewRelic HTTP request, won't be able to track...");
                }
            };
        }
    }
}
