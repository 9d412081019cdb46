/*
 * Treats two invitable friends as equal when their names joined with their picture URLs match. The
 * hash uses the same joined string, so it agrees with Equals.
 */
using System.Collections.Generic;
using TorneVik.Common;

public class InvitableFriendDtoComparer : IEqualityComparer<InvitableFriendDto>
{

    public InvitableFriendDtoComparer()
    {
    }

    public bool Equals(InvitableFriendDto x, InvitableFriendDto y)
    {
        return (x.Name + x.PictureUrl).Equals(y.Name + y.PictureUrl);
    }

    public int GetHashCode(InvitableFriendDto obj)
    {
        return (obj.Name + obj.PictureUrl).GetHashCode();
    }
}
