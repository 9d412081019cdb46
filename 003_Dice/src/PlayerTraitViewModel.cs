/*
 * Shows one player trait. SetData stores the UserBehaviorDto, fetches the texture manager once,
 * and starts an asynchronous sprite load whose callback publishes the texture. The name and
 * description are read straight from the stored DTO.
 */
using TorneVik.Common;
using Dice.Client;
using System;
using UnityEngine;


public class PlayerTraitViewModel : RentaFen.ViewModel
{
    protected Dice.Client.TextureManager _textureManager;
    protected UserBehaviorDto _traitData;
    protected Sprite _traitTexture;

    public UserBehaviorDto TraitData
    {
        get
        {
            return _traitData;
        }
        set
        {
            _traitData = value;
            RaisePropertyChanged("TraitData", TraitData);
        }
    }

    public Sprite TraitTexture
    {
        get
        {
            return _traitTexture;
        }
        private set
        {
            _traitTexture = value;
            RaisePropertyChanged("TraitTexture", TraitTexture);
            
        }
    }

    public string TraitName
    {
        get
        {
            // Before SetData runs the trait is null, so both text properties fall back to an empty
            // string.
            if (TraitData != null)
                return TraitData.DisplayName;

            return String.Empty;
        }
    }

    public string TraitDescription
    {
        get
        {
            if (TraitData != null)
                return TraitData.Description;

            return String.Empty;
        }
    }

    public override void SetData(System.Object data)
    {
        base.SetData(data);
        TraitData = (UserBehaviorDto)data;
        // The service lookup happens once per instance, and later SetData calls reuse the cached
        // manager.
        if (_textureManager == null)
        {
            _textureManager = CommonServiceFactory.GetService<Dice.Client.TextureManager>();
        }
        LoadImages();
    }
    protected void LoadImages()
    {
        // Expects SetData to have set TraitData. The callback raises TraitTexture's change when
        // the sprite arrives.
        _textureManager.GetSpriteAsync(TraitData.NewGameImage, delegate(Sprite texture)
        {
            TraitTexture = texture;
        });
    }
}
