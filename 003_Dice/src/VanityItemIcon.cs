/*
 * Supplies a vanity item's sprite: the loading spinner is shown at once, then the item's large
 * thumbnail replaces it when the texture manager delivers it, and a Texture change is raised.
 */
using RentaFen;
using TorneVik.Common;
using UnityEngine;
using Dice.Client.Modules.DownloadableContent;

public class VanityItemIcon : ViewModel {
    private Sprite _texture;
    private string _data;

    public override void SetData(object data) {
        base.SetData(_data = data as string);
        _texture = CommonServiceFactory.GetService<StaticImages>().LoadingSpinnerSprite;
        // If the id has no manifest item, the spinner stays as the texture.
        var item = CommonServiceFactory.GetService<DownloadableContentManager>().GetContentManifestItem(_data);
        if (item != null) {
            CommonServiceFactory.GetService<Dice.Client.TextureManager>().GetSpriteAsync(item.ThumbnailLargeUrl, (texture) => {
                // A missing texture leaves the spinner in place and raises no change.
                if (texture) {
                    _texture = texture;
                    RaisePropertyChanged("Texture", Texture);
                }
            });
        }
    }

    public Sprite Texture {
        get {
            return _texture;
        }
    }
}
