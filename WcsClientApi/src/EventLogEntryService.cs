#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ServiceStack.ServiceClient.Web;
using WcsShare.DTO;
using WcsShare.ResponseHandling.Exceptions;
using WcsService.Model.DTO;
using WcsService.Model.DTO.Base;
#endregion

namespace WcsClientApi
{
	/// <summary>
	/// Client for event log entries. Split calls page backwards in time by count. Each page asks
	/// for entries older than the oldest entry of the previous page.
	/// </summary>
	public sealed class EventLogEntryService
	{
		private readonly Connection mConnection;

// ReSharper disable InconsistentNaming
		public int SplitRequestCount { get; set; }
// ReSharper restore InconsistentNaming

		public EventLogEntryService(Connection connection)
		{
			mConnection = connection;

			// Default page size for split calls.
			SplitRequestCount = 1000;
		}

		public IEnumerable<EventLogEntryDto> GetEventLogEntry(GetEventLogEntries request)
		{
			return Get<EventLogEntryDto, GetEventLogEntries>(request);
		}

		public IEnumerable<DecodedEventLogEntryDto> GetDecodedEventLogEntry(GetDecodedEventLogEntries request)
		{
			return Get<DecodedEventLogEntryDto, GetDecodedEventLogEntries>(request);
		}

		public IEnumerable<SimpleEventLogEntryDto> GetSimpleEventLogEntry(GetSimpleEventLogEntries request)
		{
			return Get<SimpleEventLogEntryDto, GetSimpleEventLogEntries>(request);
		}

		public void GetEventLogEntrySplit(GetEventLogEntries request, out IEnumerable<EventLogEntryDto> events, Action<DateTime> onProgress)
		{
			GetSplit(request, dto => dto.Time, out events, onProgress);
		}

		public void GetDecodedEventLogEntrySplit(GetDecodedEventLogEntries request, out IEnumerable<DecodedEventLogEntryDto> events)
		{
			GetSplit(request, dto => dto.Time, out events, null);
		}

		public void GetSimpleEventLogEntrySplit(GetSimpleEventLogEntries request, out IEnumerable<SimpleEventLogEntryDto> events, Action<DateTime> onProgress)
		{
			GetSplit(request, dto => dto.Time, out events, onProgress);
		}

		public bool SendWriteEventLogEntries(SendWriteEventLogEntries request)
		{
			Request<bool>.Response response = mConnection.Send<Request<bool>.Response>(request);

			// A missing response counts as failure.
			return response != null && response.Result;
		}

		/// <summary>
		/// A 401 becomes NotAuthorizedException, which GetSplit relies on to skip its retries.
		/// </summary>
		private IEnumerable<TDto> Get<TDto, TRequest>(TRequest request)
			where TRequest : Request<TDto[]>
		{
			try
			{
				Request<TDto[]>.Response result = mConnection.Get<Request<TDto[]>.Response>(request);

				return result == null ? null : new List<TDto>(result.Result);
			}
			catch (WebServiceException exception)
			{
				if (exception.StatusCode == 401)
				{
					throw ExceptionTranslator.Translate(typeof(NotAuthorizedException).FullName, exception.ErrorMessage);
				}

				throw ExceptionTranslator.Translate(exception.ErrorCode, exception.ErrorMessage);
			}
			catch (NullReferenceException)
			{
				throw;
			}
		}

		/// <summary>
		/// The out list is assigned before any request, so items are added to the same list object
		/// the caller holds. The loop ends on an empty page, when Count is reached, or when
		/// SplitRequest returns null.
		/// </summary>
		private void GetSplit<TDto, TRequest>(TRequest request, Func<TDto, DateTime> toTime, out IEnumerable<TDto> responseData, Action<DateTime> onProgress)
			where TRequest : TimedRequest<TDto[]>
		{
			List<TDto> events = new List<TDto>();
			responseData = events;

			// lastResultSize -1 marks the first call, so the empty-page check does not end paging
			// before anything is fetched.
			TRequest newRequest = SplitRequest<TRequest, TDto[]>(request, default(TRequest), -1, 0, null);

			// Reported as progress during retry waits until the first non-empty page sets a real
			// date.
			DateTime lastDate = DateTime.MaxValue;
			int tryCount = 0;

			while(true)
			{
				// We want to do some error handling and retrying here, so we work the original Get differently.
				List<TDto> responseData2 = null;

				try 
				{
					responseData2 = Get<TDto, TRequest>(newRequest).ToList();
				}
				catch (NotAuthorizedException)
				{
					// Don't retry a not authorized exception; pass it up.
					throw;
				}
				catch (Exception)
				{
					// A failure after a successful page starts counting again from zero, because
					// tryCount is reset on success.
					tryCount++;

					// We only do this a few times, then we re-raise the exception for real
					if(tryCount > 2)
					{
						throw;
					}

					// Wait a while for whatever happened to pass
					int duration = tryCount * 30000;

					// With a callback, the wait is broken into 500 ms sleeps that report progress,
					// so the caller keeps getting updates.
					if (onProgress != null)
					{
						DateTime wakeTime = DateTime.Now + TimeSpan.FromMilliseconds(duration);

						while (DateTime.Now < wakeTime)
						{
							onProgress(lastDate);

							Thread.Sleep(500);
						}
					}
					else
					{
						Thread.Sleep(duration);
					}

					continue;
				}

				// Reset the try count since we had a non-error response
				tryCount = 0;

				events.AddRange(responseData2);

				// If we got what we came for, bail out
				if(request.Count > 0 && events.Count >= request.Count) break;

				// An empty page leaves lastDate unchanged, and SplitRequest then stops paging.
				if(responseData2.Any())
				{
					// The oldest timestamp on the page becomes the upper bound for the next page.
					lastDate = responseData2.Min(toTime);
				}

				if(onProgress != null) onProgress(lastDate);

				newRequest = SplitRequest<TRequest, TDto[]>(request, newRequest, responseData2.Count(), events.Count, lastDate);

				if(newRequest == null)
				{
					break;
				}
			}
		}

		#region Splitting logic

		/// <summary>
		/// Builds the next page request, or returns null when paging is done. Count 0 or less means
		/// no overall limit.
		/// </summary>
		private TRequest SplitRequest<TRequest, TRequestType>(TRequest originalRequest, TRequest lastRequest, int lastResultSize, int totalResultSize, DateTime? oldestResult) where TRequest : TimedRequest<TRequestType>
		{
			if(lastResultSize == 0)
			{
				// Previous retrieval got no data, so we're done
				return default(TRequest);
			}

			// Are we done out?
			int splitCount = SplitRequestCount;
			int originalRequestedSize;
			if(originalRequest.Count > 0)
			{
				// Items still wanted. For example, Count 2500 with a page size of 1000 and 2000
				// already received gives 500, so the next page asks for 500.
				originalRequestedSize = originalRequest.Count - totalResultSize;
				
				if(originalRequestedSize <= 0)
				{
					return default(TRequest);
				}

				splitCount = SplitRequestCount < originalRequestedSize ? SplitRequestCount : originalRequestedSize;
			}

			if(lastRequest == null)
			{
				// This is the first splitting call.
				if(originalRequest.Count > 0 && originalRequest.Count <= SplitRequestCount)
				{
					// Nothing to do here
					return originalRequest;
				}

				// Otherwise, set the subrequest size 
				TRequest newRequest = ObjectCopier.Clone(originalRequest);
				newRequest.Count = splitCount;
				return newRequest;
			}

			// If we get here, we know our last request had data
			if(!oldestResult.HasValue)
			{
				// Every page after the first needs a timestamp to page from.
				throw new ArgumentException("oldestResult has no value");
			}

			// Clone the original so its After and other filters carry over. Only Count and Before
			// change.
			TRequest result = ObjectCopier.Clone(originalRequest);
			result.Count = splitCount;
			result.Before = oldestResult.Value;

			return result;
		}

		#endregion
	}
}
