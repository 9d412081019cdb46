using System.Collections;
using Dice.Client;
using Dice.Client.DiceMasters;
using RentaFen;
using Newtonsoft.Json;
using UnityEngine;
using TorneVik.Common;

/// <summary>
/// Exposes the two initial index properties as a parent view model.
/// </summary>
public class DmsTowerStatesParentViewModel : ViewModel
{
	public int CurrentGameInitialMasterTierIndex { get; set; }
	public int CurrentGameInitialMasterIndex { get; set; }
}

public class DMSTowerStateTests : MonoBehaviour
{
	private DmsTowerStatesParentViewModel _parentVm;

	private IEnumerator Start()
	{
		// The test only confirms that the scene loads and a frame passes.
		yield return null; // Let RentaFen take care of destroying its views and view models (Should they be instanced) from previous tests.

		IntegrationTest.Pass();
	}
}
