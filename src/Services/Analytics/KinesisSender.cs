/*
 * Buffers analytics events and sends them in batches to an Amazon Kinesis stream through the AWS
 * SDK. SendEvent wraps the data with id, name, timestamp, app version and shared player fields,
 * then queues it. A send starts once identity is ready, no batch is in flight and the queue has
 * reached the configured batch size. The send moves the queue into processedEvents and posts it as
 * one PutRecords request under a single partition key. A non-success HTTP status causes a retry
 * after an exponential delay; any other exception drops the batch.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Amazon.CognitoIdentity;
using Amazon.Kinesis;
using Amazon.Kinesis.Model;
using Amazon.Runtime;
using Cysharp.Threading.Tasks;
using Rendania.Model.Configs;
using Rendania.Model.State;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services.Analytics
{
    public class KinesisSender : Serviceable, IAnalyticsSender
    {
        /// <summary>
        /// Events beyond this count are dropped. The check is Count &gt; 320, so the queue can hold
        /// 321 events.
        /// </summary>
        const int maxQueue = 320;
        readonly string playerRegion;
        /// <summary>
        /// queuedEvents collects new events. processedEvents holds the batch being sent or retried,
        /// and while it is non-empty no automatic send starts.
        /// </summary>
        readonly List<object> queuedEvents = new();
        readonly List<object> processedEvents = new();
        /// <summary>
        /// Cancelled in Dispose, which ends any pending retry delay.
        /// </summary>
        readonly CancellationTokenSource token = new();
        const string streamName = "<KINESIS_STREAM_NAME>";
        const string applicationId = "<KINESIS_ANALYTICS_APPLICATION_ARN>";

        AnalyticsConfig Config => Settings.analyticsConfig;
        MetaStats MetaStats => MetaStateService.Stats;
        AmazonKinesisClient KinesisClient
        {
            get
            {
                // Created on first use with IdentityService credentials and region.
                // ShouldSendRecords and ForceFlush both require IdentityService.IsReady before any
                // send.
                if (kinesisClient == null)
                {
                    kinesisClient = new AmazonKinesisClient(IdentityService.Credentials, IdentityService.Region);
                }

                return kinesisClient;
            }
        }

        AmazonKinesisClient kinesisClient;
        /// <summary>
        /// Id of the newest event; ForceFlush uses it as the partition key.
        /// </summary>
        string lastEventId;

        class EventsSendingFailedException : Exception
        {
            public EventsSendingFailedException(string message) : base(message)
            {
            }
        }


        public KinesisSender()
        {
            // Read once at construction as a three-letter ISO region code, such as USA, and
            // attached to every event.
            playerRegion = RegionInfo.CurrentRegion.ThreeLetterISORegionName;
        }


        #region API

        public void SendEvent(string eventName)
        {
            SendEvent(eventName, new Dictionary<string, object>());
        }


        public void SendEvent(string eventName, string paramName, object paramValue)
        {
            SendEvent(eventName, new() { { paramName, paramValue } });
        }


        public void SendEvent(string eventName, string paramName1, object paramValue1, string paramName2, object paramValue2)
        {
            SendEvent(eventName, new() { { paramName1, paramValue1 }, { paramName2, paramValue2 } });
        }


        public void SendEvent(string eventName, Dictionary<string, object> data)
        {
            // Any failure while building or queueing is caught here, so callers never see the
            // exception; the event is logged as failed and lost.
            try
            {
                ProcessEvent(eventName, data);
            }
            catch (Exception e)
            {
                Log.Info($"[ANL] Failed to send {eventName} event");
                if (DebugModes.DeepLogs)
                {
                    Log.Exception(e);
                }
            }
        }


        void ProcessEvent(string eventName, Dictionary<string, object> data)
        {
            // Events that arrive before meta and world state have loaded are dropped, not queued,
            // because the shared fields read from that state.
            if (!BasicDependenciesReady())
            {
                Log.Info("[ANL] Events sent too soon. Basic dependencies are not ready yet!");
                return;
            }

            if (queuedEvents.Count > maxQueue)
            {
                Log.Info($"[ANL] Events queue is full. Skipping event {eventName}");
                return;
            }

            CreateRecord(eventName, data);
        }


        void CreateRecord(string eventName, Dictionary<string, object> data)
        {
            // A fresh GUID serves as event_id, and also as the partition key if this event
            // triggers the send.
            lastEventId = GetUUID();
            GenerateBatch(CreateCompleteEvent(eventName, data, lastEventId), lastEventId);
        }

        Dictionary<string, object> CreateCompleteEvent(string eventName, Dictionary<string, object> data, string event_id)
        {
            return new()
            {
                { "event_id", event_id },
                { "event_name", eventName },
                { "event_timestamp", TimeService.Time },
                { "app_version", Application.version },
                { "event_data", AddSharedEventData(data) }
            };
        }

        /// <summary>
        /// Adds the shared fields into the caller's own dictionary. If it already holds one of
        /// these keys, Add throws and SendEvent logs the event as failed.
        /// </summary>
        Dictionary<string, object> AddSharedEventData(Dictionary<string, object> data)
        {
            data.Add("playerId", IdentityService.Id);
            data.Add("acc_creation_timestamp", MetaStateService.Account.creationTimestamp);
            data.Add("region", playerRegion);
            data.Add("platform", Build.platform.ToString());
            data.Add("build_type", (int)Build.type);
            // GetDifficultyIndex gives -100 when no loaded biome service exists.
            data.Add("difficultyIndex", GetDifficultyIndex());
            data.Add("ironman", IsIronman);
            data.Add("games_started", MetaStats.gamesStarted);
            data.Add("games_finished", MetaStats.gamesFinished);
            data.Add("games_won", MetaStats.gamesWon);
            data.Add("games_lost", MetaStats.gamesLost);
            data.Add("spent_time", MetaStats.timeSpentInGame);
            data.Add("session", MetaStats.session);
            data.Add("meta_level", MetaStateService.Level.level);
            data.Add("capital_upgrades", MetaStateService.Capital.unlockedUpgrades.Count);
            return data;
        }

        void GenerateBatch(Dictionary<string, object> record, string partitionKey)
        {
            ValidateEvents(record);

            // Each queued item wraps the record under event, together with application_id.
            queuedEvents.Add(new Dictionary<string, object> { { "event", record }, { "application_id", applicationId } });
            
            if (!ShouldSendRecords()) return;

            TryToSendRecords(partitionKey, 0).Forget();
        }
        
        void ValidateEvents(Dictionary<string, object> record)
        {
            // Type checks run only when assertions and internal debug are both on; otherwise every
            // value goes to serialization unchecked.
            if (!Build.assertionsEnabled || !Build.InternalDebug) return;

            foreach (var x in record)
            {
                if (x.Key == "event_data")
                {
                    // event_data is checked one level down, because its values are the caller's
                    // and the shared player fields.
                    ValidateEvents(x.Value as Dictionary<string, object>);
                }
                else
                {
                    Assert.IsTrue(IsValidType(x.Value), $"[ANL] Can't parse {x.Key} with value {x.Value}");
                }
            }
        }

        bool IsValidType(object value)
        {
            if (value == null) return false;
            // Only strings and primitive types such as int, float and bool pass. Null, enums,
            // dictionaries and other objects fail.
            return value is string || value.GetType().IsPrimitive;
        }


        public void ForceFlush()
        {
            // Sends the queued events whatever the batch size, with the newest event id as
            // partition key. It needs only identity readiness and a non-empty queue.
            if (!IdentityService.IsReady.Value || queuedEvents.Count == 0) return;

            TryToSendRecords(lastEventId, 0).Forget();
        }


        bool ShouldSendRecords()
        {
            if (!IdentityService.IsReady.Value) return false;
            if (processedEvents.Count > 0) return false;
            // With a batchSize of 10, the tenth queued event triggers the send.
            return queuedEvents.Count >= Config.batchSize;
        }


        async UniTaskVoid TryToSendRecords(string partitionKey, int attempts)
        {
            try
            {
                // attempts is raised before sending, so the first retry waits 2^1 = 2 seconds,
                // then 4, 8 and so on.
                attempts++;

                // Moving the queue out before awaiting lets new events queue up during the
                // request. On a retry, the unsent batch stays in processedEvents and newly queued
                // events are appended to it.
                FillEventsToProcess();
                await SendRecords(processedEvents, partitionKey);

                ClearProccesedEvents();
            }
            catch (EventsSendingFailedException e)
            {
                Log.Warning($"[ANL] Sending events failed with http code {e.Message}. Next attempt in {GetRetryAttemptTime(attempts)}") ;
                // Retries for a non-success status go on with no attempt limit. Cancelling the
                // token in Dispose ends the wait, and no further attempt is made.
                await Tasks.DelaySec(GetRetryAttemptTime(attempts), token.Token);
                TryToSendRecords(partitionKey, attempts).Forget();
            }
            catch(Exception e)
            {
                // Any other failure discards the batch instead of retrying and lets automatic
                // sends resume.
                ClearProccesedEvents();
                Log.Warning("[ANL] Sending events failed!");
                if (Build.deepLogs)
                {
                    Log.Exception(e);
                }
            }
        }


        async UniTask SendRecords(List<object> toSend, string partitionKey)
        {
            if (Build.deepLogs)
            {
                Debug.Log($"[ANL] Sending {toSend.Count} cached events...");
            }
            
            // All items go in one PutRecords request to streamName.
            var response = await KinesisClient.PutRecordsAsync(CreatePutRequest(toSend, partitionKey));

            // Only HTTP 200, 201 and 202 count as success. Any other status becomes an
            // EventsSendingFailedException carrying that status, which triggers a retry. Records
            // that fail within a successful response are counted in the log but not retried.
            if (!WasSuccess(response))
            {
                throw new EventsSendingFailedException(response.HttpStatusCode.ToString());
            }

            if (Build.deepLogs)
            {
                Debug.Log($"[ANL] Sending {response.Records.Count} completed. Failed {response.FailedRecordCount}");
            }
            
            // Clears processedEvents, the list passed in, so the next automatic send can start.
            toSend.Clear();
        }


        bool WasSuccess(PutRecordsResponse response)
        {
            return response.HttpStatusCode == System.Net.HttpStatusCode.OK ||
                   response.HttpStatusCode == System.Net.HttpStatusCode.Accepted ||
                   response.HttpStatusCode == System.Net.HttpStatusCode.Created;
        }


        PutRecordsRequest CreatePutRequest(List<object> toSend, string partitionKey)
        {
            return new PutRecordsRequest
            {
                Records = ParseEvents(toSend, partitionKey),
                StreamName = streamName
            };
        }


        List<PutRecordsRequestEntry> ParseEvents(List<object> toSend, string partitionKey)
        {
            List<PutRecordsRequestEntry> entries = new List<PutRecordsRequestEntry>();

            foreach (var item in toSend)
            {
                using (MemoryStream memoryStream = new MemoryStream())
                using (StreamWriter writer = new StreamWriter(memoryStream))
                {
                    // Each event is serialized to indented JSON and written into its own stream,
                    // and every entry uses the batch's partition key.
                    var serializedEvent = JsonConvert.SerializeObject(item, Formatting.Indented);
                    if (Build.deepLogs && Config.logEvents)
                    {
                        Debug.Log($"[ANL] Record To be Sent:{serializedEvent}");
                    }
                    
                    writer.Write(serializedEvent);
                    writer.Flush();

                    entries.Add(new PutRecordsRequestEntry
                    {
                        Data = memoryStream,
                        PartitionKey = partitionKey
                    });
                }
            }
            return entries;
        }


        void FillEventsToProcess()
        {
            foreach (var ev in queuedEvents)
            {
                processedEvents.Add(ev);
            }

            queuedEvents.Clear();
        }


        void ClearProccesedEvents()
        {
            processedEvents.Clear();
        }


        string GetUUID()
        {
            return Guid.NewGuid().ToString();
        }


        bool BasicDependenciesReady()
        {
            return MetaStateService.Loaded && WorldStateService.Loaded;
        }


        float GetRetryAttemptTime(int attempts)
        {
            // Two raised to attempts, in seconds: with attempts at 3 the wait is 8.
            return Mathf.Pow(2, attempts);
        }

        #endregion

        public void Dispose()
        {
            try
            {
                kinesisClient?.Dispose();
                token.Cancel();
            }
            catch (Exception e)
            {
                Log.Exception(e);
            }
        }

        int GetDifficultyIndex()
        {
            // Returns -100 when there is no GameController, no biome service, or the biome service
            // has not loaded.
            if (GameController == null || GameController?.GameServices?.BiomeService == null || !BiomeService.Loaded)
            {
                return -100;
            }

            return BiomeService.DifficultyIndex;
        }
    }
}
