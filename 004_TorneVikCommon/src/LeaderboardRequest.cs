/*
 * Class with no members, so it carries no request data of its own.
 */
namespace TorneVik.Common
{
    public class LeaderboardRequest
    {
    }
}
