using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace TorneVik.Common
{
    public static class RequestSigningUtility
    {
        const string DefaultSessionToken = "DEFAULT_SESSION_TOKEN_PLACEHOLDER";
        private const string SharedSecret = "SHARED_SECRET_PLACEHOLDER";
        static StringBuilder _singleThreadBuilder = new StringBuilder();
        public static string ComputeSignature(
        string signingKey,
        string message)
        {
            // The key is uppercased before hashing, so tokens that differ only in letter case give
            // the same signature, and a null key throws here.
            byte[] signingKeyBytes = Encoding.UTF8.GetBytes(signingKey.ToUpper());
            string result;
            using (HMACSHA256 hmac = new HMACSHA256(signingKeyBytes))
            {
                byte[] messageBytes = Encoding.UTF8.GetBytes(message);
                byte[] digest = hmac.ComputeHash(messageBytes);
                result = Convert.ToBase64String(digest);
            }
            return result;
        }
        public static string BuildMessageString(
            string methodType,
            string uri,
            string queryParams,
            bool obfuscated,
            byte[] contentBytes,
            int length)
        {
            var sb = _singleThreadBuilder;
            // Resetting Length clears text left in the shared builder by the previous call.
            sb.Length = 0;

            // prefix a '/' onto the URI if it doesn't already have one
            if (!uri.StartsWith("/"))
            {
                uri = string.Format("/{0}", uri);
            }

            // check to see if query params contains a leading question mark
            if (queryParams != null && queryParams.StartsWith("?"))
            {
                // TrimStart drops every leading '?', so "??a=1" also becomes "a=1", and a null
                // query appends nothing.
                queryParams = queryParams.TrimStart(new []{ '?' });
            }

            string obfuscatedSuffix = !obfuscated ? string.Empty : "obfuscated";

            sb.Append(methodType.ToUpper());
            sb.Append("\n");
            sb.Append(uri);
            sb.Append("\n");
            sb.Append(queryParams);
            sb.Append("\n");
            sb.Append(obfuscatedSuffix);

            // We are adding the content params here.
            if (contentBytes != null)
            {
                // Passes offset 0 and the caller's length, not the array's own length.
                LeanBitConverter.ToString(contentBytes, 0, length, sb);
            }

            return sb.ToString();
        }
        public static string GetDefaultSessionToken()
        {
            return DefaultSessionToken;
        }

        private static void AddNameValuesToCollection(
            ICollection<KeyValuePair<string, string>> parameterCollection,
            NameValueCollection nameValueCollection)
        {
            // With no keys, nothing is added. Otherwise the indexer is used, and it joins several
            // values under one key with commas.
            if (!nameValueCollection.AllKeys.Any())
            {
                return;
            }

            foreach (string key in nameValueCollection.AllKeys)
            {
                string value = nameValueCollection[key];
                var pair = new KeyValuePair<string,string>(key, value);
                parameterCollection.Add(pair);
            }
        }
        private static List<KeyValuePair<string, string>> BuildParameterCollection(NameValueCollection queryParams)
        {
            var parameterCollection = new List<KeyValuePair<string, string>>();
            AddNameValuesToCollection(parameterCollection, queryParams);
            // Sorts by key with the default string comparer, and equal keys keep their insertion
            // order.
            return parameterCollection.OrderBy(pair => pair.Key).ToList();
        }

        /// <summary>
        /// Derives the signing key from the shared secret and session token
        /// </summary>
        /// <param name="sessionToken">The session token.</param>
        public static string DeriveSigningKey(string sessionToken)
        {
            // ComputeSignature uppercases this whole key, and a null token concatenates as empty,
            // leaving only the secret.
            return SharedSecret + sessionToken;
        }
    }
}
