using System;
using System.Collections.Generic;
using TorneVik.Common;

namespace Dice.Client
{
	public class DeepLinkRequestedEvent : IDomainEvent
	{
		public Uri Uri { get; set; }

		private Dictionary<string, string> _queryParameters;

		/// <summary>
		/// Requires Uri to be set. Parsed once and cached. Returns null while the query is empty.
		/// Values are not URL-decoded.
		/// </summary>
		public Dictionary<string, string> QueryParameters
        {
			get
            {
				if (_queryParameters == null && !String.IsNullOrEmpty (Uri.Query)) {
					_queryParameters = new Dictionary<string, string> ();

					// get the entire query string, without the '?'
					var queryString = Uri.Query.Substring (1);

					// split the individual name value pairs
					var keyValuePairs = queryString.Split (new char[] { '&' },
                                                           StringSplitOptions.RemoveEmptyEntries);

					// split the name and value, store it in dictionary
					foreach (var nameValuePair in keyValuePairs) {
						// Pairs such as "a=", "=b" or "a=b=c" do not give two parts and are
						// skipped. A repeated key keeps its last value.
						var pair = nameValuePair.Split (new char[] { '=' },
                                                      StringSplitOptions.RemoveEmptyEntries);

						//account for proper parsing
						if (pair.Length == 2) {
							_queryParameters [pair [0]] = pair [1];
						}
					}
				}

				return _queryParameters;
			}
		}
	}
}
