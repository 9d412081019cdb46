/*
 * Domain event carrying an equipped vanity item and the domain it belongs to.
 */
using TorneVik.Common;
using TorneVik.Client.Services;
using TorneVik.Dice.Common;

public class VanityDetailsItemEquipChangeEvent : TorneVik.Common.IDomainEvent
{
	public VanityItem itemEquipped;
	public string domain;
}
