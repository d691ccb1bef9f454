/*
 * Fetches a user's attributes over HTTP on a BackgroundWorker and hands the result to subscribers
 * through the TinyMessenger hub instead of returning it.
 */
using System;
using TinyMessenger;
using System.ComponentModel;
using System.Net.Http;

namespace ModelsMobileCore
{
	public class UserAttributeLogic
	{
		private IHttpUtil _httpUtil;
		private IHorizonSerializable _serializer;
		private IRESTUrls _restUrls;
		private ITinyMessengerHub _messageHub;

        public UserAttributeLogic(ITinyMessengerHub messageHub,IHttpUtil httpUtil,IHorizonSerializable serializer, IRESTUrls restUrls)
		{
			_messageHub = messageHub;
			_httpUtil = httpUtil;
			_serializer = serializer;
			_restUrls = restUrls;
		}

		/// <summary>
		/// Returns at once; the attributes arrive only as a JSONUserAttributeMessage, published
		/// when the worker completes.
		/// </summary>
		public void GetUserAttributesAsync(Guid userID)
		{
			BackgroundWorker worker = new BackgroundWorker();
			JSONUserAttributes userAttribs = new JSONUserAttributes();
			worker.DoWork += delegate (object s, DoWorkEventArgs args)
			{
				// Blocks the worker thread on the HTTP task. A fault there, or a failed
				// deserialize, surfaces as args.Error in the completed handler.
				string response = _httpUtil.HttpGet(_restUrls.GetUserAttributesGetUrl(userID)).Result; 
				StaticHtmlTrafficLogger.LogHtmlTraffic("Response GetUserAttributesAsync", response.Length);
				userAttribs = _serializer.Deserialize<JSONUserAttributes>(response);
			};
			// This handler runs after DoWork has finished, so it reads the userAttribs value that
			// DoWork assigned.
			worker.RunWorkerCompleted += delegate (object s, RunWorkerCompletedEventArgs args)
			{
				// When DoWork threw, null is published, so the caller keeps no default attributes.
				_messageHub.Publish(new JSONUserAttributeMessage(this, args.Error == null ? userAttribs : null));
			};
			worker.RunWorkerAsync();
		}

		
	}
}
