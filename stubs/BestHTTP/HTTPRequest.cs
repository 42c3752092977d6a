// Stand-in for the BestHTTP asset: a request sent over HttpClient whose callback is posted back to the
// thread that sent it (the engine's main thread), with BestHTTP's request states.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
	public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
	public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, long downloaded, long downloadLength);

	public class HTTPResponse
	{
		public int StatusCode { get; internal set; }
		public string Message { get; internal set; }
		public byte[] Data { get; internal set; }
		public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300; } }
		public string DataAsText { get { return Data == null ? string.Empty : System.Text.Encoding.UTF8.GetString(Data); } }
	}

	public class HTTPRequest
	{
		static readonly HttpClient client = new HttpClient();
		readonly CancellationTokenSource cancel = new CancellationTokenSource();

		public Uri Uri { get; private set; }
		public OnRequestFinishedDelegate Callback;
		public OnDownloadProgressDelegate OnProgress;
		public bool DisableCache;
		/// <summary>
		/// This stub never reads UseStreaming or StreamFragmentSize, so the body always arrives
		/// whole in one callback. BestHTTP, with streaming on, hands the data over in fragments.
		/// </summary>
		public bool UseStreaming;
		public int StreamFragmentSize = 4 * 1024;
		public TimeSpan Timeout = TimeSpan.FromSeconds(60);
		public HTTPRequestStates State { get; private set; }
		public Exception Exception { get; private set; }

		public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
		{
			Uri = uri;
			Callback = callback;
		}

		public HTTPRequest Send()
		{
			SynchronizationContext mainThread = SynchronizationContext.Current;
			State = HTTPRequestStates.Processing;
			EngineHost.BeginIO();
			Task.Run(() => Fetch()).ContinueWith(t =>
			{
				EngineHost.EndIO();
				mainThread.Post(_ => Finish(t.Result.Item1, t.Result.Item2), null);
			});
			return this;
		}

		void Finish(HTTPRequestStates state, HTTPResponse response)
		{
			if (State == HTTPRequestStates.Aborted) return;
			State = state;
			if (Callback != null) Callback(this, response);
		}

		async Task<(HTTPRequestStates, HTTPResponse)> Fetch()
		{
			try
			{
				using (var message = new HttpRequestMessage(HttpMethod.Get, Uri))
				using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancel.Token))
				{
					if (DisableCache) message.Headers.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue { NoCache = true };
					timeout.CancelAfter(Timeout);
					using (HttpResponseMessage reply = await client.SendAsync(message, timeout.Token))
					{
						var response = new HTTPResponse { StatusCode = (int)reply.StatusCode, Message = reply.ReasonPhrase, Data = await reply.Content.ReadAsByteArrayAsync(timeout.Token) };
						// Progress is reported once, after the whole body has been read. BestHTTP
						// reports progress as the data arrives.
						if (OnProgress != null) OnProgress(this, response.Data.Length, response.Data.Length);
						return (HTTPRequestStates.Finished, response);
					}
				}
			}
			catch (OperationCanceledException e)
			{
				Exception = e;
				return (cancel.IsCancellationRequested ? HTTPRequestStates.Aborted : HTTPRequestStates.TimedOut, null);
			}
			catch (Exception e)
			{
				Exception = e;
				return (HTTPRequestStates.Error, null);
			}
		}

		public void Abort()
		{
			State = HTTPRequestStates.Aborted;
			cancel.Cancel();
			if (Callback != null) Callback(this, null);
		}
	}
}
