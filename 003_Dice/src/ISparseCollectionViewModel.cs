using System;
using System.Linq;

/// <summary>
/// LoadItem hands its result to the handler instead of returning it, so data may arrive later.
/// </summary>
public interface ISparseCollectionViewModel {
    //A Count of the items in the sparse collection
    int Count { get; }
    //Asynchronously loads an item from the collection given an index - Callback with the object type set in the DataAccessTemplate
    void LoadItem(int index,Action<object> handler);
}
