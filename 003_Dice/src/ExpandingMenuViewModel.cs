/*
 * Flips the onlyFirstActive flag on the referenced CollectionBinding and returns the flag's new
 * value, so a true result means the flag was just switched on.
 */
using UnityEngine;
using RentaFen;

public class ExpandingMenuViewModel : ViewModel 
{
    public CollectionBinding _collection;
	
	public ExpandingMenuViewModel()
	{
		
	}

    public bool ToggleList()
    {
        if (_collection.onlyFirstActive)
        {
            _collection.onlyFirstActive = false;
            return false;
        }
        else
        {
            _collection.onlyFirstActive = true;
            return true;
        }
    }
}
