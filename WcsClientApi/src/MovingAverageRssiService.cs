/*
 * Fetches moving-average RSSI records either in one call or by walking backwards through the
 * requested time range in fixed-length windows. GetSplit asks SplitRequest for a clone of the
 * caller's request narrowed to one window and fetches it through Get. It then moves the window end
 * back by SplitRequestSpan and repeats until the end reaches the request's After bound or enough
 * records are collected.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;
using ServiceStack.ServiceClient.Web;
using WcsShare.DTO;
using WcsShare.ResponseHandling.Exceptions;
using WcsService.Model.DTO;
using WcsService.Model.DTO.Base;
#endregion

namespace WcsClientApi
{
	public sealed class MovingAverageRssiService
	{
		private readonly Connection mConnection;

// ReSharper disable InconsistentNaming
		public TimeSpan SplitRequestSpan { get; set; }
// ReSharper restore InconsistentNaming

		public MovingAverageRssiService(Connection connection)
		{
			mConnection = connection;

			// Window length for split fetches; for example, a 30-day range with 7-day windows
			// takes five requests (four of 7 days, one of 2).
			SplitRequestSpan = TimeSpan.FromDays(7);
		}

		public IEnumerable<MovingAverageRSSIDto> GetMovingAverageRssi(GetMovingAverageRssi request)
		{
			return Get<MovingAverageRSSIDto, GetMovingAverageRssi>(request);
		}

		public IEnumerable<MovingAverageRSSIDto> GetMovingAverageRssiSplit(GetMovingAverageRssi request, Action<DateTime> onProgress)
		{
			return GetSplit<MovingAverageRSSIDto, GetMovingAverageRssi>(request, dto => dto.Version, onProgress);
		}

		/// <summary>
		/// Returns a fresh list copy of the response array, or null when no response comes back; a
		/// 401 status is translated using the NotAuthorizedException type name, and other errors by
		/// their error code.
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

		private IEnumerable<TDto> GetSplit<TDto, TRequest>(TRequest request, Func<TDto, DateTime> toTime, Action<DateTime> onProgress)
			where TRequest : TimedRequest<TDto[]>
		{
			List<TDto> events = new List<TDto>();

			DateTime currentBefore = request.Before;
			TRequest newRequest = SplitRequest<TRequest, TDto[]>(request, default(TRequest), currentBefore);

			do
			{
				// A null result from Get counts as an empty window, so the walk still continues
				// into earlier windows.
				List<TDto> responseData = (Get<TDto, TRequest>(newRequest) ?? Enumerable.Empty<TDto>()).ToList();

				events.AddRange(responseData);

				// If we got what we came for, bail out
				if(request.Count > 0 && events.Count >= request.Count) break;

				// The Count limit is checked only after a whole window is added, so the collected
				// total can exceed Count.
				currentBefore -= SplitRequestSpan;

				if(onProgress != null) onProgress(currentBefore);

				newRequest = SplitRequest<TRequest, TDto[]>(request, newRequest, currentBefore);

			} while(newRequest != null);

			return events;
		}

		#region Splitting logic

		/// <summary>
		/// Builds the next window ending at currentBefore and starting one span earlier, but never
		/// before the original After; returns null once currentBefore reaches After. With After at
		/// day 0, Before at day 10 and a 7-day span, the windows are days 3 to 10, then 0 to 3, and
		/// then currentBefore is day -4 and the walk stops.
		/// </summary>
		private TRequest SplitRequest<TRequest, TRequestType>(TRequest originalRequest, TRequest lastRequest, DateTime currentBefore) where TRequest : TimedRequest<TRequestType>
		{
			if(currentBefore <= originalRequest.After)
			{
				return default(TRequest);
			}
			
			DateTime newAfter = currentBefore - SplitRequestSpan;

			// Is this the last request we'll do?
			if(newAfter < originalRequest.After)
			{
				newAfter = originalRequest.After;
			}

			TRequest result = ObjectCopier.Clone(originalRequest);
			result.Before = currentBefore;
			result.After = newAfter;

			return result;
		}

		#endregion
	}
}
