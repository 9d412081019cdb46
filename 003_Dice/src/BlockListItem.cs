/// <summary>
/// One user on the player's block list, as the server lists it.
/// </summary>
public class BlockListItem
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string PictureUrlMedium { get; set; }
}
