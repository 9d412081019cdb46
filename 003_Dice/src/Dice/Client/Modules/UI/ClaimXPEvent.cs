/*
 * Domain event carrying an origin position and an optional end point, which stays null unless one
 * is passed.
 */
using TorneVik.Common;

using UnityEngine;

namespace Dice.Client.Modules.UI
{
    public class ClaimXPEvent : IDomainEvent
    {
        public ClaimXPEvent(Vector3 origin, Vector3? endpoint= null)
        {
            this.Origin = origin;
            this.EndPoint = endpoint;
        }

        public Vector3 Origin { get; set; }
        public Vector3? EndPoint { get; set; }
    }

}
