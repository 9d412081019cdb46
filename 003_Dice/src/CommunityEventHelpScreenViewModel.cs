/*
 * Backs the help pages shown for a community event. OnLoaded registers the instance with
 * CommonServiceFactory, so other code can reach it as a service and push data through
 * UpdateCommunityEventData. That call stores the event and its content and builds the page texts
 * from the event. Image getters read sprites from the content by key. Text getters return an empty
 * string, and PagesInFtue returns 0, until texts exist. Paging is handed to the serialized snap
 * scroll rect.
 */
using UnityEngine;
using Dice.Client.Modules.Localization;
using TorneVik.Common;
using RentaFen;

public class CommunityEventHelpScreenViewModel : RentaFen.ViewModel
{
	[SerializeField]
	private HorizontalPageSnapScrollRect scrollRect;
	
	private CommunityEventModel _event;
	private CommunityEventContent _content;
	private CommunityHelpTextSettings _textSettings;

	public CommunityEventHelpScreenViewModel()
	{
	}
	
	void OnLoaded()
	{
		//register this component as the Event Help page viewmodel
		CommonServiceFactory.Register<CommunityEventHelpScreenViewModel>(this);
	}
	
	protected override void Start()
	{
		base.Start();
	}
	
	/// <summary>
	/// Both fields are overwritten first, but the texts are rebuilt and the change raised only when
	/// both arguments are non-null. Passing one null leaves the earlier _textSettings in place and
	/// raises no notification.
	/// </summary>
	public void UpdateCommunityEventData(CommunityEventModel eventInfo, CommunityEventContent eventContent)
	{
		_event = eventInfo;
		_content = eventContent;

		if(_event != null && _content != null)
		{
			_textSettings = new CommunityHelpTextSettings(_event);
			RaisePropertyChanged();
		}
	}
	
	public Sprite FtueImage1
	{
		get
		{
			// Returns null when the content lacks this key.
			return _content != null && _content.Content != null && _content.Content.ContainsKey(CommunityEventContentStrings.FtueImage1) ? _content.Content[CommunityEventContentStrings.FtueImage1] : null;
		}
	}

	public Sprite FtueImage2
	{
		get
		{
			return _content != null && _content.Content != null && _content.Content.ContainsKey(CommunityEventContentStrings.FtueImage2) ? _content.Content[CommunityEventContentStrings.FtueImage2] : null;
		}
	}

	public Sprite FtueImage3
	{
		get
		{
			return _content != null && _content.Content != null && _content.Content.ContainsKey(CommunityEventContentStrings.FtueImage3) ? _content.Content[CommunityEventContentStrings.FtueImage3] : null;
		}
	}

	public string Page1Title
	{
		get
		{
			if (_textSettings != null)
			{
				return _textSettings.FtuePage1TitleText;
			}
			
			return string.Empty;
		}
	}
	
	public string Page1Body
	{
		get
		{
			if (_textSettings != null)
			{
				return _textSettings.FtuePage1BodyText;
			}
			
			return string.Empty;
		}
	}

	public string Page2Title
	{
		get
		{
			if (_textSettings != null)
			{
				return _textSettings.FtuePage2TitleText;
			}
			
			return string.Empty;
		}
	}
	
	public string Page2Body
	{
		get
		{
			if (_textSettings != null)
			{
				return _textSettings.FtuePage2BodyText;
			}
			
			return string.Empty;
		}
	}
	
	public string Page3Title
	{
		get
		{
			if (_textSettings != null)
			{
				return _textSettings.FtuePage3TitleText;
			}
			
			return string.Empty;
		}
	}
	
	public string Page3Body
	{
		get
		{
			if (_textSettings != null)
			{
				return _textSettings.FtuePage3BodyText;
			}
			
			return string.Empty;
		}
	}
	
	public string Body2Header
	{
		get
		{
			if (_textSettings != null)
			{
				return _textSettings.FtueBodyHeader2Text;
			}
			
			return string.Empty;
		}
	}
	
	public int PagesInFtue
	{
		get
		{
			if (_textSettings != null)
			{
				return _textSettings.PagesInFtue;
			}
			
			return 0;
		}
	}

	/// <summary>
	/// The screen is popped only when it is the top of the RootViewStack, so a call while another
	/// view covers it does nothing.
	/// </summary>
	public void HidePopup()
	{
		if (CommonServiceFactory.GetService<RootViewStack>().Current == this)
		{
			CommonServiceFactory.GetService<RootViewStack>().Pop();
		}
	}

	/// <summary>
	/// Needs scrollRect assigned in the inspector; the view model keeps no page index of its own.
	/// </summary>
	public void NextPage()
	{
		scrollRect.NextPage();
	}
	
	public void PreviousPage()
	{
		scrollRect.PreviousPage();
	}	
}
