/*
 * Presents one lesson slide that arrives through SetData. The title and body come straight from
 * the slide. On Start, the image at the slide's URL is fetched through the texture manager, and
 * SlideImage and ImageColor are republished once it arrives.
 */
using UnityEngine;
using RentaFen;
using TorneVik.Common;
using Dice.Client;

public class FtueSlideViewModel : ViewModel
{
    private FtueLessonSlideModel	_slide;
    private Sprite _slideImage;
    private Color _show = new Color(255, 255, 255, 255);
    private Color _hide = new Color(255, 255, 255, 0);
	
	public FtueSlideViewModel()
	{
	}
	
	public override void SetData(object data)
	{
		_slide = data as FtueLessonSlideModel;
	}

    protected override void Start()
    {
        base.Start();
        // Precondition: SetData must have supplied a slide before Start, because _slide is
        // dereferenced here.
        if (!string.IsNullOrEmpty(_slide.ImageUrl))
        {
            StartCoroutine(CommonServiceFactory.GetService<TextureManager>().GetSprite(_slide.ImageUrl, image =>
                {
                    _slideImage = image;
                    RaisePropertyChanged("SlideImage", SlideImage);
                    RaisePropertyChanged("ImageColor", ImageColor);
                }));
        }
    }
	
	#region Bindings
	public string Title
	{
		get
		{
			return _slide == null ? null : _slide.Title;
		}
	}
	
	public Sprite SlideImage
	{
		get
		{
			return _slideImage;
		}
	}
	
	public string Description
	{
		get
		{
			return _slide == null ? null : _slide.Body;
		}
	}

    public Color ImageColor
    {
        get
        {
            // The image stays fully transparent until the sprite has arrived, then switches to the
            // opaque _show color.
            return (_slideImage == null) ? _hide : _show;
        }
    }
	#endregion
}
