/*
 * Tutorial states, numbered 0 to 4; None is 0, the value any unset field of this type holds.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [JsonNumeric]
    [ProtoContract]
    public enum TutorialType
    {
        [ProtoEnum]
        None = 0,
        [ProtoEnum]
        Ignore = 1,
        [ProtoEnum]
        LeftTiltControls = 2,
        [ProtoEnum]
        RightTiltControls = 3,
        [ProtoEnum]
        Finished = 4
    }
}
