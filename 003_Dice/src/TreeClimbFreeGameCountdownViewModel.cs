/*
 * Exposes the tree climb manager's free-play countdown text for binding. It re-raises that text
 * whenever the manager reports a FreeplayTime change after Start subscribes.
 */
using UnityEngine;
using System.Xml.Serialization;
using RentaFen;
using TorneVik.Common;

public class TreeClimbFreeGameCountdownViewModel : ViewModel {
	#region Variables
	TreeClimbManager _treeClimbManager;
	#endregion //Variables

	#region Lifecycle
	protected override void Start ()
	{
		base.Start();
		_treeClimbManager = CommonServiceFactory.GetService<TreeClimbManager>();
        _treeClimbManager.OnPropertyChanged += HandleTreeClimbManagerPropertyChange;
	}
	#endregion //Lifecycle


	#region Update/Refresh
	private void HandleTreeClimbManagerPropertyChange(string propertyName){
		if(propertyName == "FreeplayTime")
			RaisePropertyChanged("FreeGameCountdownText", FreeGameCountdownText);
	}
	#endregion //Update/Refresh


	
	#region Bindable Properties
	public string FreeGameCountdownText{
		get{
			return _treeClimbManager.FreeplayTime;	
		}
	}

	public bool IsInGracePeriod{
		get{
			// Looks the manager up on each read instead of using the cached field, so it does not
			// depend on Start having run.
			return CommonServiceFactory.GetService<TreeClimbManager>().IsInGracePeriod ();
		}
	}
	#endregion //Bindable Properties
}
