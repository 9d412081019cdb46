/*
 * Empty view model kept as the tower overlay's binding target.
 */
using UnityEngine;

public class DMSTowerOverlayViewModel : RentaFen.ViewModel
{
	
}
