/*
 * Domain event carrying the TowerInfoModel of a tower that expired.
 */
using TorneVik.Common;
using TorneVik.Client.Services;
using TorneVik.Dice.Common;

public class TowerExpiredEvent : IDomainEvent
{
	public TowerExpiredEvent() { }
	
	public TowerInfoModel Tower { get; set; }
}
