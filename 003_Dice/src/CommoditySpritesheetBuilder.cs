/*
 * Copies a runtime texture into the next free slot of a shared spritesheet and moves the matching
 * TextMeshPro sprite entry onto it, so the image can appear inline in text. Slots are used in
 * order: _spritesAdded indexes both _spriteCoordinates and the sprite entry named
 * "DynamicCommodity_N", where N is the index plus one. The same index is passed to
 * CommodityStringHelper.SetDynamicCommodityContent, which makes that commodity key resolve to the
 * slot's sprite name later. The instance registers itself with CommonServiceFactory in Awake so
 * other code can look it up.
 */
using TMPro;
using TorneVik.Common;
using UnityEngine;

/// <summary>
/// This script analyzes a given commodity sprite
/// to deduce the exact coordinates in our spritesheet it should be inserted.
/// </summary>
public class CommoditySpritesheetBuilder : MonoBehaviour
{
    #region Member Variables

    [SerializeField]
    private Texture2D _spritesheet;

    [SerializeField]
    private TMP_SpriteAsset _spriteAsset;

    [SerializeField]
    private Vector2[] _spriteCoordinates; // We define the mappings from texture space to spritesheet manually. 

    [SerializeField]
    private Vector2 _spriteSize;

    /// <summary>
    /// Number of filled slots, and so the index of the next one; it only ever grows.
    /// </summary>
    private int _spritesAdded = 0;

    #endregion

    #region Properties

    public int DynamicSpritesAdded
    {
        get { return _spritesAdded; }
    }

    #endregion

    #region MonoBehaviour

    public void Awake()
    {
        CommonServiceFactory.Register<CommoditySpritesheetBuilder>(this);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Adds a new sprite to the spritesheet at runtime.
    /// This allows us to load prizes into textmeshpro.
    /// </summary>
    
    public void AddSprite(Texture2D spriteImage, string commodityKey)
    {
        if(_spriteCoordinates != null && spriteImage != null)
        {
            if (_spritesAdded >= _spriteCoordinates.Length)
            {
                Debug.LogError("Trying to add a Sprite to the spritesheet when no empty dynamic sprite slots remain!");
                return;
            }

            // A key that already owns a slot is not added again, so repeat calls for the same
            // commodity leave the sheet unchanged.
            if (CommodityStringHelper.HasDynamicCommodityKey(commodityKey))
            {
                return;
            }

            if(_spritesheet != null)
            {
                Vector2 offsetCoordinates = new Vector2();
              
                Texture2D dynamicSpritesheet = spriteImage;

                // A smaller image is centered in its slot. Example: a 64x64 slot and a 40x30 image
                // give offsets of 12 and 17.
                if (dynamicSpritesheet.width < _spriteSize.x || dynamicSpritesheet.height < _spriteSize.y)
                {
                    offsetCoordinates.x = Mathf.FloorToInt((_spriteSize.x - dynamicSpritesheet.width) * 0.5f);
                    offsetCoordinates.y = Mathf.FloorToInt((_spriteSize.y - dynamicSpritesheet.height) * 0.5f);
                }
                else if (dynamicSpritesheet.width > _spriteSize.x || dynamicSpritesheet.height > _spriteSize.y)
                {
                    Debug.LogWarning("Sprite is larger than the specified dynamic sprite size limit, either increase the maximum limit or downscale the sprite before adding it to the spritesheet.");
                }
                
                Vector2 lookupCoordinate = _spriteCoordinates[_spritesAdded];
                
                // Only the entry named for this slot is changed; its advance and vertical offset
                // are derived from the image size.
                foreach (TMP_Sprite sprite in _spriteAsset.spriteInfoList)
                {
                    if(sprite.name == "DynamicCommodity_" + (_spritesAdded + 1))    // We start at index 1
                    {
                        sprite.x = lookupCoordinate.x + offsetCoordinates.x;
                        sprite.y = lookupCoordinate.y + offsetCoordinates.y;
                        sprite.width = dynamicSpritesheet.width;
                        sprite.height = dynamicSpritesheet.height;
                        sprite.xAdvance = dynamicSpritesheet.width + 10;
                        sprite.yOffset = dynamicSpritesheet.height * 0.8f;
                    }
                }
                
                // Walks the whole slot rather than just the image, so every slot pixel outside the
                // image rectangle is set to transparent and nothing left in the slot remains.
                for (int i = 0; i < _spriteSize.x; ++i)
                {
                    for (int j = 0; j < _spriteSize.y; ++j)
                    {
                        if (i > offsetCoordinates.x && i < dynamicSpritesheet.width + offsetCoordinates.x && j > offsetCoordinates.y && j < dynamicSpritesheet.height + offsetCoordinates.y)
                        {
                            _spritesheet.SetPixel(Mathf.FloorToInt(lookupCoordinate.x + i), Mathf.FloorToInt(lookupCoordinate.y + j), dynamicSpritesheet.GetPixel(Mathf.FloorToInt(i - offsetCoordinates.x), Mathf.FloorToInt(j - offsetCoordinates.y)));
                        }
                        else
                        {
                            _spritesheet.SetPixel(Mathf.FloorToInt(lookupCoordinate.x + i), Mathf.FloorToInt(lookupCoordinate.y + j), Color.clear);
                        }
                    }
                }

                CommodityStringHelper.SetDynamicCommodityContent(_spritesAdded, commodityKey);
                // Apply uploads the pixel edits to the GPU; the slot counter moves on only after
                // the sheet has been written.
                _spritesheet.Apply();

                _spritesAdded++;
            }
        }
    }

    #endregion
}
