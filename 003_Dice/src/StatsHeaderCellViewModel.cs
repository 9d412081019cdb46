/*
 * Drives one cell of the stats header. Its type picks the label, and a click sends a refresh
 * message up the hierarchy to whichever parent handles it. Selection is not set locally but by a
 * domain event broadcast to every cell, and the label turns bold while selected. SetData must
 * supply the DTO before Start, because Start reads the player.
 */
using System;
using Dice.Client;
using RentaFen;
using TorneVik.Dice.Common;
using Opencoding.CommandHandlerSystem;
using Dice.Client.LocalDtos;
using Dice.Client.Modules.Localization;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Client.Services;

public class StatsHeaderCellViewModel : ViewModel 
{
	public enum StatsHeaderCellType
	{
		Me,
		Rival,
		HeadToHead,
		HeadToHeadNamed
	}

	public class StatsHeaderCellViewModelDto
	{
		public TorneVik.Dice.Common.PlayerDto playerDto;
		public StatsHeaderCellType cellType;
	}

	private StatsHeaderCellViewModelDto _data;
	private bool _isSelected;

	public TorneVik.Dice.Common.PlayerDto UserData
	{
		get { return _data.playerDto; }
		private set { _data.playerDto = value; RaisePropertyChanged(); }
	}

	[ContextMenu("Toggle Selected")]
	public void ToggleSelected()
	{
		IsSelected = !IsSelected;
	}

	public bool IsSelected
	{
		get { return _isSelected; }
		private set 
		{ 
			_isSelected = value; 
			RaisePropertyChanged ("IsSelected", _isSelected);
			// HeaderText depends on the selection, so its change is raised as well.
			RaisePropertyChanged ("HeaderText", HeaderText);
		}
	}

	public string UserName
	{
		get
		{
			if (_data != null)
			{
				if (_data.cellType == StatsHeaderCellType.Me)
				{
					return LocalizationManager.GetString ("Me", "Me", "Title shown on player's stats page");
				}

				// Every type except Me shows the player's name.
				return _data.playerDto.Name; 
			}

			return string.Empty;
		}
	}


	/// <summary>
	/// Updates the selected status cell.
	/// </summary>
	protected void UpdateSelectedStatusCell()
	{
		// DontRequireReceiver keeps this silent when no ancestor defines the method.
		SendMessageUpwards ("UpdateSelectedStatus", _data.playerDto, SendMessageOptions.DontRequireReceiver);
	}

	protected override void Start()
	{
		base.Start();

		DomainEvents.RegisterDomainEventHandler<StatsHeaderCellSelectedEvent>(StatsHeaderCellSelected);
		
		UpdateSelectedStatusCell();
	}

	public override void SetData(System.Object data)
	{
		base.SetData(data);

		_data = (StatsHeaderCellViewModelDto)data;
	}

	public void StatsHeaderCellSelected (StatsHeaderCellSelectedEvent cellSelectedEvent)
	{
		// Both head-to-head types count as one kind of slot.
		bool isHeadToHeadSlot = _data.cellType == StatsHeaderCellType.HeadToHead || 
			_data.cellType == StatsHeaderCellType.HeadToHeadNamed;

		// Selection needs both a matching user and a matching stats kind. For example, if a user
		// is selected with head-to-head stats, that user's Rival cell deselects and only a
		// head-to-head cell selects.
		IsSelected = ((cellSelectedEvent.user.UserId == _data.playerDto.UserId) &&
		              (cellSelectedEvent.isHeadToHeadStats == isHeadToHeadSlot));
	}

	public void RefreshStatsViewModelCell()
	{
		// Me asks for a refresh with true and Rival with false, while both head-to-head types ask
		// for the PVP refresh.
		if (_data.cellType == StatsHeaderCellType.Me)
		{
			SendMessageUpwards("RefreshStatsViewModel", true, SendMessageOptions.DontRequireReceiver);
		}
		else if (_data.cellType == StatsHeaderCellType.Rival)
		{
			SendMessageUpwards("RefreshStatsViewModel", false, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			SendMessageUpwards("RefreshPVPStatsViewModel", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void OnClicked()
	{
		RefreshStatsViewModelCell();
	}
	
	public string HeaderText
	{
		get
		{
			string returnText;
			switch (_data.cellType) 
			{
			case StatsHeaderCellType.HeadToHead:
				returnText = LocalizationManager.GetString ("RivalryStatsTitle", "Rivalry Stats", "Shown as a head of the PVP tab in rivals menu.");
				break;
			case StatsHeaderCellType.Me:
				returnText = LocalizationManager.GetString ("Me", "Me", "Title shown on player's stats page");
				break;
			case StatsHeaderCellType.Rival:
			// HeadToHeadNamed also lands here and shows the player's name.
			default:
				returnText = _data.playerDto.Name;
				break;
			}
			
			if (IsSelected)
				return "<b>" + returnText + "</b>";
			
			return returnText;
		}
	}
}
