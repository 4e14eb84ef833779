/*
 * Runs a one-shot local HTTP server that waits for a single OAuth redirect and returns one query
 * value from it. Listen records the expected key and state, starts a per-frame check and begins an
 * asynchronous accept. The accept callback runs off the update loop: it reads the query, answers
 * the browser with the success page and stops the listener. The per-frame Update then completes
 * the awaited task, and disposal is tied to the cancellation token.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services
{
    public class TwitchHttpListener : Serviceable, IDisposable
    {
        /// <summary>
        /// Completed either with the value from Update or with an exception from the accept
        /// callback.
        /// </summary>
        private readonly UniTaskCompletionSource<string> task = new();
        private string state;
        private string result;
        private string successHTML;
        private string resultKey;
        private HttpListener listener;
        private IDisposable routine;

        private Model.Configs.TwitchConfig Config => Settings.twitchConfig;

        public async UniTask<string> Listen(
            string resultKey,
            string state,
            string successHTML,
            CancellationToken cancellationToken)
        {
            // Asserts that no listener is active yet, since each instance serves a single Listen.
            Assert.IsNull(listener);

            this.state = state;
            this.resultKey = resultKey;
            this.successHTML = successHTML;

            AttachToCancellationToken(cancellationToken);
            SetUpRoutine();
            SetUpListener();

            Log.Info($"[TW] Server started on {Config.authRedirectURL}");

            return await task.Task;
        }

        private void AttachToCancellationToken(CancellationToken cancellationToken)
        {
            // Cancelling the token disposes this instance, stopping both the listener and the
            // update subscription.
            this.AddTo(cancellationToken);
        }

        private void SetUpRoutine()
        {
            routine = RXService.EveryUpdate().Subscribe(_ => { Update(); });
        }

        private void SetUpListener()
        {
            listener = new HttpListener();
            listener.Prefixes.Add(Config.authRedirectURL);
            listener.AuthenticationSchemes = AuthenticationSchemes.Anonymous;
            listener.Start();
            // Only one request is accepted, because BeginGetContext is never called again after
            // the callback.
            listener.BeginGetContext(IncomingHttpRequest, listener);
        }

        /// <summary>
        /// Polling from the update loop carries the result set on the callback thread back to the
        /// update loop before the task completes.
        /// </summary>
        private void Update()
        {
            if (result == null)
            {
                return;
            }

            DisposeRoutine();
            task.TrySetResult(result);
        }

        /// <summary>
        /// Any failure stops the listener and the routine and faults the awaited task;
        /// TrySetException leaves an already completed task unchanged.
        /// </summary>
        private void IncomingHttpRequest(IAsyncResult result)
        {
            try
            {
                ProcessResult(result);
            }
            catch (Exception e)
            {
                Dispose();
                task.TrySetException(e);
            }
        }

        private void ProcessResult(IAsyncResult asyncResult)
        {
            HttpListenerContext httpContext = listener.EndGetContext(asyncResult);

            HttpListenerRequest httpRequest = httpContext.Request;

            LogHttpContent(httpContext);

            // The finally makes sure the browser gets the success page even when reading the query
            // throws, and the exception still reaches IncomingHttpRequest.
            try
            {
                SetResultFromRequest(httpRequest);
            }
            finally
            {
                SendResponseToUser(
                    httpContext.Response,
                    GetResponseToSend());
            }

            // The listener stops after this one request whether or not a result was taken from it.
            DisposeListener();
        }

        private void SetResultFromRequest(HttpListenerRequest httpRequest)
        {
            string resultValue = httpRequest.QueryString.Get(resultKey);
            string stateValue = httpRequest.QueryString.Get("state");
            // Needs both a non-empty value and a state equal to the one given to Listen; otherwise
            // result stays null and Update keeps waiting.
            if (resultValue.Length > 0 && state == stateValue)
            {
                result = resultValue;
            }
        }

        private void SendResponseToUser(
            HttpListenerResponse httpResponse,
            byte[] buffer)
        {
            httpResponse.ContentLength64 = buffer.Length;
            httpResponse.ContentType = "text/html; charset=utf-8";

            httpResponse.OutputStream.Write(buffer, 0, buffer.Length);
            httpResponse.OutputStream.Close();
        }

        private byte[] GetResponseToSend()
        {
            return Encoding.UTF8.GetBytes(successHTML);
        }

        private static void LogHttpContent(HttpListenerContext httpContext)
        {
            Log.Info("[TW] === Incoming HTTP ===");
            Log.Info("[TW] Method: " + httpContext.Request.HttpMethod);
            Log.Info("[TW] LocalUrl: " + httpContext.Request.Url.LocalPath);

            // Only query key names are logged, never their values.
            if (httpContext.Request.QueryString.AllKeys.Length > 0)
            {
                foreach (var q in httpContext.Request.QueryString.AllKeys)
                {
                    Log.Info($"[TW] Key: {q}");
                }
            }

            Log.Info("[TW] === END ===");
        }

        /// <summary>
        /// Both helpers check for null, so a repeated Dispose does nothing more.
        /// </summary>
        public void Dispose()
        {
            DisposeListener();
            DisposeRoutine();
        }

        private void DisposeListener()
        {
            if (listener == null)
            {
                return;
            }

            listener.Stop();
            listener = null;
        }

        private void DisposeRoutine()
        {
            if (routine == null)
            {
                return;
            }

            routine.Dispose();
            routine = null;
        }
    }
}
