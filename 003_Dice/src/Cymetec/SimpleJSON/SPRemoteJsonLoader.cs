using System;
using System.Collections;
using UnityEngine;

namespace Cymetec_SimpleJSON
{
    /// <summary>
    /// Downloads JSON text and hands it to the callback with true, or with false and the error
    /// when the request failed.
    /// </summary>
    public class SPRemoteJsonLoader : MonoBehaviour
    {
        public void LoadRemoteJson(string url, Action<bool, string> callback)
        {
            StartCoroutine(Load(url, callback));
        }

        private IEnumerator Load(string url, Action<bool, string> callback)
        {
            using (var www = new WWW(url))
            {
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    callback(false, www.error);
                }
                else
                {
                    callback(true, www.text);
                }
            }
        }
    }
}
