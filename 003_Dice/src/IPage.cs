/// <summary>
/// Read-only paging state; implementers decide when each direction is available.
/// </summary>
public interface IPage {

    /// <summary>
    /// Is there a "next page" to navigate to?
    /// </summary>
    bool CanNavigateToNextPage { get; }
    /// <summary>
    /// Is there a "previous" page to navigate to?
    /// </summary>
    bool CanNavigateToPreviousPage { get; }
}
