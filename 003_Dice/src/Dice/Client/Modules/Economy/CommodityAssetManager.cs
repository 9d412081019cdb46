using System;
using System.Collections;
using System.Collections.Generic;
using Dice.Client.Modules.DownloadableContent;
using UnityEngine;
using TorneVik.Common;

namespace Dice.Client.Modules.Economy
{
    [RegisteredSingleton]
    public class CommodityAssetManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Start. GetDiceSkinSprite, GetCommunityEventCurrency and GetCommunityImages fetch
        /// it again if it is still null. GetCommunityDice and GetDiceThumbnail use it as it stands.
        /// </summary>
        private DownloadableContentManager _dlcManager;
        private TextureManager _textureManager;
        /// <summary>
        /// True from the moment a GetDiceSkinSprite call takes it until that call's handler has
        /// returned; other skin loads wait on it, so only one runs at a time.
        /// </summary>
        private bool _isGettingDiceSkinSprite;

        private void Awake()
        {
            // Registering in Awake lets other components fetch this instance in their own Start,
            // since Unity runs Awake on scene objects before any Start.
            CommonServiceFactory.Register(this);
        }

        private void Start()
        {
            // Lookups happen in Start rather than Awake so the other services have already run
            // their Awake, and so their registration.
            _dlcManager = CommonServiceFactory.GetService<DownloadableContentManager>();
            _textureManager = CommonServiceFactory.GetService<TextureManager>();
        }

        /// <summary>
        /// Hands the handler a twelve-slot sprite array for the skin key; the opponentDice and
        /// classic paths return through the same handler.
        /// </summary>
        public IEnumerator GetDiceSkinSprite(string skin, bool opponentDice, Action<Sprite[]> handler)
        {
            // Waits, checking once per frame, until no other skin load holds the flag, then takes
            // it; the flag stays set until the handler has run.
            yield return new WaitWhile(() => _isGettingDiceSkinSprite);
            _isGettingDiceSkinSprite = true;

            var count = 0;
            // Slots 0-5 hold the unselected faces 1 to 6 and slots 6-11 the selected faces 1 to 6;
            // for example die_selected_3.png lands in slot 6 + 3 - 1 = 8.
            var skins = new Sprite[12];

            if (_dlcManager == null)
            {
                _dlcManager = CommonServiceFactory.GetService<DownloadableContentManager>();
            }
            // The classic skin never touches downloaded content: the built-in sprites are used,
            // and the wait loop below is skipped because it sits inside the else branch.
            if (skin == VanityItemManager.ClassicVanityDiceCommodityKey)
            {
                skins = CommonServiceFactory.GetService<StaticImages>().DefaultDiceSkinSprite;
            }
            else
            {
                var item = _dlcManager.GetContentManifestItem(skin);
                // When the manifest has no item, the default skin sprites are handed over instead.
                if (item != null)
                {
                    // Each request finishes through two nested callbacks, and only the inner one
                    // fills a slot and counts it. So count reaches 12 only when all twelve sprites
                    // have come back, in whatever order they arrive.
                    _dlcManager.GetContentFilename(item, "die_unselected_1.png", filename =>
                    {
                        _textureManager.GetSpriteAsync("file://" + filename, texture =>
                        {
                            skins[0] = texture;
                            count++;
                        });
                    });
                    _dlcManager.GetContentFilename(item, "die_unselected_2.png", filename =>
                    {
                        _textureManager.GetSpriteAsync("file://" + filename, texture =>
                        {
                            skins[1] = texture;
                            count++;
                        });
                    });
                    _dlcManager.GetContentFilename(item, "die_unselected_3.png", filename =>
                    {
                        _textureManager.GetSpriteAsync("file://" + filename, texture =>
                        {
                            skins[2] = texture;
                            count++;
                        });
                    });
                    _dlcManager.GetContentFilename(item, "die_unselected_4.png", filename =>
                    {
                        _textureManager.GetSpriteAsync("file://" + filename, texture =>
                        {
                            skins[3] = texture;
                            count++;
                        });
                    });
                    _dlcManager.GetContentFilename(item, "die_unselected_5.png", filename =>
                    {
                        _textureManager.GetSpriteAsync("file://" + filename, texture =>
                        {
                            skins[4] = texture;
                            count++;
                        });
                    });
                    _dlcManager.GetContentFilename(item, "die_unselected_6.png", filename =>
                    {
                        _textureManager.GetSpriteAsync("file://" + filename, texture =>
                        {
                            skins[5] = texture;
                            count++;
                        });
                    });
                    _dlcManager.GetContentFilename(item, "die_selected_1.png", filename =>
                    {
                        _textureManager.GetSpriteAsync("file://" + filename, texture =>
                        {
                            skins[6] = texture;
                            count++;
                        });
                    });
                    _dlcManager.GetContentFilename(item, "die_selected_2.png", filename =>
                    {
                        _textureManager.GetSpriteAsync("file://" + filename, texture =>
                        {
                            skins[7] = texture;
                            count++;
                        });
                    });
                    _dlcManager.GetContentFilename(item, "die_selected_3.png", filename =>
                    {
                        _textureManager.GetSpriteAsync("file://" + filename, texture =>
                        {
                            skins[8] = texture;
                            count++;
                        });
                    });
                    _dlcManager.GetContentFilename(item, "die_selected_4.png", filename =>
                    {
                        _textureManager.GetSpriteAsync("file://" + filename, texture =>
                        {
                            skins[9] = texture;
                            count++;
                        });
                    });
                    _dlcManager.GetContentFilename(item, "die_selected_5.png", filename =>
                    {
                        _textureManager.GetSpriteAsync("file://" + filename, texture =>
                        {
                            skins[10] = texture;
                            count++;
                        });
                    });
                    _dlcManager.GetContentFilename(item, "die_selected_6.png", filename =>
                    {
                        _textureManager.GetSpriteAsync("file://" + filename, texture =>
                        {
                            skins[11] = texture;
                            count++;
                        });
                    });
                }
                else
                {
                    skins = CommonServiceFactory.GetService<StaticImages>().DefaultDiceSkinSprite;
                    // Setting count to 12 lets the wait loop below fall straight through, since
                    // there are no pending callbacks.
                    count = 12;
                }

                // Polls once per frame until every one of the twelve callbacks has counted in; the
                // handler call and the flag reset both wait on this.
                while (count < 12)
                {
                    yield return null;
                }
            }
            handler(skins);
            // Cleared only after the handler returns, so a waiting call starts once the previous
            // caller has its sprites.
            _isGettingDiceSkinSprite = false;
        }

        /// <summary>
        /// Loads five currency textures for a community event from the manifest item named
        /// "InlineIcons&gt;" plus the key. The handler receives null when no item matches.
        /// </summary>
        public IEnumerator GetCommunityEventCurrency(string key, Action<Texture2D[]> handler)
        {
            var images = new Texture2D[5];

            if (_dlcManager == null)
            {
                _dlcManager = CommonServiceFactory.GetService<DownloadableContentManager>();
            }

            // Unlike GetDiceSkinSprite, this loader waits until the content manager reports ready
            // before it looks up the manifest item.
            while (!_dlcManager.IsContentReady)
                yield return null;
            
            var item = _dlcManager.GetContentManifestItem("InlineIcons>" + key);
            if (item != null)
            {
                var count = 0;
                for (var i = 0; i < 5; i++)
                {
                    var index = i; // needed because `i` is incremented after the loop completes so "i" inside the closure is not really "i" when GetTextureAsync runs.
                    _dlcManager.GetContentFilename(item, CommunityEventContentStrings.CurrencyImageStrings[index], filename =>
                    {
                        // A missing file still counts toward the five, so the wait below can end;
                        // that slot stays null in the array handed over.
                        if (filename == null)
                        {
                            Debug.LogWarning($"Failed to find community event currency image {CommunityEventContentStrings.CurrencyImageStrings[index]}");
                            count++;
                            return;
                        }
                        _textureManager.GetTextureAsync("file://" + filename, texture =>
                        {
                            // A null texture is logged but still stored and counted like a good
                            // one, so the handler may get an array with null entries.
                            if (texture == null)
                            {
                                Debug.LogWarning($"Failed to build texture for event currency from {filename}");
                            }
                            images[index] = texture;
                            count++;
                        }, compress: true);
                    });
                }

                // Resumes only once each of the five requests has counted in, whether it found an
                // image or not.
                yield return new WaitWhile(() => count < 5);
            }
            else
            {
                handler(null);
                yield break;
            }

            handler(images);
        }

        /// <summary>
        /// Loads twelve sprites for a community event from the item named "CommunityEvent&gt;" plus
        /// the key; slot n receives the image named by ImageStrings[n]. Unlike the currency loader,
        /// there is no null check on file name or sprite here, so each slot holds whatever the
        /// texture manager returns.
        /// </summary>
        public IEnumerator GetCommunityImages(string key, Action<Sprite[]> handler)
        {
            var count = 0;
            var images = new Sprite[12];

            if (_dlcManager == null)
            {
                _dlcManager = CommonServiceFactory.GetService<DownloadableContentManager>();
            }

            // WaitWhile on the negated readiness flag pauses until the content manifest is
            // available, like the while loop in GetCommunityEventCurrency.
            yield return new WaitWhile(() => !_dlcManager.IsContentReady);

            var item = _dlcManager.GetContentManifestItem("CommunityEvent>" + key);
            if (item != null)
            {
                _dlcManager.GetContentFilename(item, CommunityEventContentStrings.ImageStrings[0], filename =>
                {
                    _textureManager.GetSpriteAsync("file://" + filename, texture =>
                    {
                        images[0] = texture;
                        count++;
                    });
                });
                _dlcManager.GetContentFilename(item, CommunityEventContentStrings.ImageStrings[1], filename =>
                {
                    _textureManager.GetSpriteAsync("file://" + filename, texture =>
                    {
                        images[1] = texture;
                        count++;
                    });
                });
                _dlcManager.GetContentFilename(item, CommunityEventContentStrings.ImageStrings[2], filename =>
                {
                    _textureManager.GetSpriteAsync("file://" + filename, texture =>
                    {
                        images[2] = texture;
                        count++;
                    });
                });
                _dlcManager.GetContentFilename(item, CommunityEventContentStrings.ImageStrings[3], filename =>
                {
                    _textureManager.GetSpriteAsync("file://" + filename, texture =>
                    {
                        images[3] = texture;
                        count++;
                    });
                });
                _dlcManager.GetContentFilename(item, CommunityEventContentStrings.ImageStrings[4], filename =>
                {
                    _textureManager.GetSpriteAsync("file://" + filename, texture =>
                    {
                        images[4] = texture;
                        count++;
                    });
                });

                _dlcManager.GetContentFilename(item, CommunityEventContentStrings.ImageStrings[5], filename =>
                {
                    _textureManager.GetSpriteAsync("file://" + filename, texture =>
                    {
                        images[5] = texture;
                        count++;
                    });
                });
                _dlcManager.GetContentFilename(item, CommunityEventContentStrings.ImageStrings[6], filename =>
                {
                    _textureManager.GetSpriteAsync("file://" + filename, texture =>
                    {
                        images[6] = texture;
                        count++;
                    });
                });
                _dlcManager.GetContentFilename(item, CommunityEventContentStrings.ImageStrings[7], filename =>
                {
                    _textureManager.GetSpriteAsync("file://" + filename, texture =>
                    {
                        images[7] = texture;
                        count++;
                    });
                });
                _dlcManager.GetContentFilename(item, CommunityEventContentStrings.ImageStrings[8], filename =>
                {
                    _textureManager.GetSpriteAsync("file://" + filename, texture =>
                    {
                        images[8] = texture;
                        count++;
                    });
                });
                _dlcManager.GetContentFilename(item, CommunityEventContentStrings.ImageStrings[9], filename =>
                {
                    _textureManager.GetSpriteAsync("file://" + filename, texture =>
                    {
                        images[9] = texture;
                        count++;
                    });
                });

                _dlcManager.GetContentFilename(item, CommunityEventContentStrings.ImageStrings[10], filename =>
                {
                    _textureManager.GetSpriteAsync("file://" + filename, texture =>
                    {
                        images[10] = texture;
                        count++;
                    });
                });

                _dlcManager.GetContentFilename(item, CommunityEventContentStrings.ImageStrings[11], filename =>
                {
                    _textureManager.GetSpriteAsync("file://" + filename, texture =>
                    {
                        images[11] = texture;
                        count++;
                    });
                });
            }
            else
            {
                // A missing manifest item hands null to the handler and ends the coroutine at
                // once, so the counting wait below is never reached.
                handler(null);
                yield break;
            }

            while (count < 12)
            {
                yield return null;
            }

            handler(images);
        }

        /// <summary>
        /// Loads only the six unselected faces into slots 0-5. It neither waits for content
        /// readiness nor fetches the content manager again, so it relies on Start having run. When
        /// the manifest has no item, it finishes without calling the handler.
        /// </summary>
        public IEnumerator GetCommunityDice(string key, Action<Sprite[]> handler)
        {
            var count = 0;
            var skins = new Sprite[6];

            var item = _dlcManager.GetContentManifestItem(key);
            if (item != null)
            {
                _dlcManager.GetContentFilename(item, "die_unselected_1.png", filename =>
                {
                    _textureManager.GetSpriteAsync("file://" + filename, texture =>
                    {
                        skins[0] = texture;
                        count++;
                    });
                });
                _dlcManager.GetContentFilename(item, "die_unselected_2.png", filename =>
                {
                    _textureManager.GetSpriteAsync("file://" + filename, texture =>
                    {
                        skins[1] = texture;
                        count++;
                    });
                });
                _dlcManager.GetContentFilename(item, "die_unselected_3.png", filename =>
                {
                    _textureManager.GetSpriteAsync("file://" + filename, texture =>
                    {
                        skins[2] = texture;
                        count++;
                    });
                });
                _dlcManager.GetContentFilename(item, "die_unselected_4.png", filename =>
                {
                    _textureManager.GetSpriteAsync("file://" + filename, texture =>
                    {
                        skins[3] = texture;
                        count++;
                    });
                });
                _dlcManager.GetContentFilename(item, "die_unselected_5.png", filename =>
                {
                    _textureManager.GetSpriteAsync("file://" + filename, texture =>
                    {
                        skins[4] = texture;
                        count++;
                    });
                });
                _dlcManager.GetContentFilename(item, "die_unselected_6.png", filename =>
                {
                    _textureManager.GetSpriteAsync("file://" + filename, texture =>
                    {
                        skins[5] = texture;
                        count++;
                    });
                });

                // Polls once per frame until all six inner callbacks have filled their slots, then
                // hands the array over.
                while (count < 6)
                {
                    yield return null;
                }
                handler(skins);
            }
        }

        public void ReleaseDiceTextures(bool opponent)
        {
        }

        /// <summary>
        /// The coroutine runs on this component, so Unity stops it if the component is destroyed or
        /// its object is deactivated.
        /// </summary>
        public void StartGetDiceThumbnailSprite(string key, Action<Sprite> handler)
        {
            StartCoroutine(GetDiceThumbnailSprite(key, handler));
        }

        public IEnumerator GetDiceThumbnailSprite(string key, Action<Sprite> handler)
        {
            // Yielding the started coroutine makes this one resume only after GetDiceThumbnail has
            // called back, and the lambda forwards the sprite unchanged.
            yield return StartCoroutine(GetDiceThumbnail(key, texture =>
            {
                handler(texture);
            }));
        }

        public void StartGetDiceThumbnail(string key, Action<Sprite> handler)
        {
            StartCoroutine(GetDiceThumbnail(key, handler));
        }

        public IEnumerator GetDiceThumbnail(string key, Action<Sprite> handler)
        {
            var complete = false;
            // The built-in die sprite is the fallback, kept when no manifest item matches or the
            // download returns null.
            var image = CommonServiceFactory.GetService<StaticImages>().DefaultDieSprite;

            var item = _dlcManager.GetContentManifestItem(key);
            if (item != null)
            {
                _textureManager.GetSpriteAsync(item.ThumbnailLargeUrl, texture =>
                {
                    if (texture != null)
                    {
                        image = texture;
                    }
                    complete = true;
                });
            }
            else
            {
                // With no item there is nothing to wait for, so the loop is skipped and the
                // handler gets the fallback in the same frame the coroutine starts.
                complete = true;
            }

            while (!complete)
            {
                yield return null;
            }

            handler(image);
        }
    }
}
