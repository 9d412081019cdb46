using ProtoBuf;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    public class UserTurnInfoDto
    {
    }
}
