/*
 * Keeps one shared player profile texture and a sprite built from it, so that assigning a new
 * texture destroys the previous one and rebuilds the sprite to match.
 */
using Dice.Client;
using UnityEngine;

public class DynamicImages
{
  private static Texture2D _playerTempProfileTexture;
  private static Sprite _playerTempProfileSprite;

  public static Texture2D PlayerTempProfileTexture
  {
    get { return DynamicImages._playerTempProfileTexture; }
    set
    {
      // The previous texture is destroyed before the field is overwritten, because afterwards
      // nothing here still refers to it.
      if (DynamicImages._playerTempProfileTexture != null)
        Object.Destroy(DynamicImages._playerTempProfileTexture);
      DynamicImages._playerTempProfileTexture = value;
      // Built from the new field value, so the getter below returns a sprite for the latest
      // texture.
      DynamicImages._playerTempProfileSprite = TextureManager.BuildSprite(DynamicImages._playerTempProfileTexture, Vector4.zero);
    }
  }

  public static Sprite PlayerTempProfileSprite
  {
    get { return DynamicImages._playerTempProfileSprite; }
  }
}
