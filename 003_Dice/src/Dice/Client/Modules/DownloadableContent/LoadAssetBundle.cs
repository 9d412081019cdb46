/*
 * Loads an asset bundle from Unity's cache for the given version, or downloads it, in a coroutine
 * on this component, and passes it to a callback.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Dice.Client.Modules.DownloadableContent
{
    public class LoadAssetBundle : MonoBehaviour
    {
        public void GetAssetBundle(string url, int version, Action<AssetBundle> callback)
        {
            this.StartCoroutine(DownloadAndCache(url, version, callback));
        }

        private IEnumerator DownloadAndCache(string url, int version, Action<AssetBundle> callback)
        {
            while (!Caching.ready)
                yield return null;

            using (var www = WWW.LoadFromCacheOrDownload(url, version))
            {
                yield return www;
                // Throwing here ends the coroutine without calling the callback.
                if (www.error != null)
                    throw new Exception("WWW download had an error:" + www.error);

                AssetBundle bundle = www.assetBundle;
                callback(bundle);
                // The bundle is unloaded right after the callback returns, so the callback must
                // load what it needs synchronously.
                bundle.Unload(false);
            }
        }
    }
}
