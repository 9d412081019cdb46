using ProtoBuf;

/// <summary>
/// One user on the player's block list, as the server lists it.
/// </summary>
[ProtoContract]
public class BlockListItem
{
    [ProtoMember(1)]
    public int Id { get; set; }

    [ProtoMember(2)]
    public string Name { get; set; }

    [ProtoMember(3)]
    public string PictureUrlMedium { get; set; }
}
