/*
 * After the base collection binding has filled its cells, appends empty placeholder cells so the
 * last row reaches desiredCellsPerRow. Placeholders from the previous fill are destroyed first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RentaFen
{
	public class AutoFillCollectionBinding : CollectionBinding
	{
		[SerializeField]
		private GameObject emptyPrefab;

		[SerializeField]
		private int desiredCellsPerRow;

		private List<GameObject> emptyObjects;

		protected override IEnumerator HandleNewValue(IEnumerable enumerable)
		{
			yield return base.HandleNewValue(enumerable);

			if (emptyObjects == null)
			{
				emptyObjects = new List<GameObject>();
			}

			// Removes every placeholder created by the previous call before new ones are counted
			// and added.
			while (emptyObjects.Count > 0)
			{
				var objToDestroy = emptyObjects[0];
				emptyObjects.RemoveAt(0);
				Destroy(objToDestroy);
			}

			emptyObjects.Clear();

			var totalCells = 0;

			if (enumerable != null)
			{
                foreach(var dataObject in enumerable)
                {
					if (dataObject != null)
					{
						totalCells++;
					}
				}

                // Null items are not counted. Example: 4 per row with 6 items adds 4 - 2 = 2
                // cells; with 8 items it adds 4 - 0 = 4.
                for (var i = 0; i < (desiredCellsPerRow - (totalCells % desiredCellsPerRow)); i++)
                {
					var newObj = GameObject.Instantiate(emptyPrefab);

					newObj.transform.SetParent(this.transform, false);

					emptyObjects.Add(newObj);
                }
			}
		}

		IEnumerator WaitForPopulation(IEnumerable enumerable)
		{
			yield return new WaitWhile(() => _isHandlingNewValue);
		}
	}
}
