/*
 * Domain event with a quantity and a dice item string, plus a Context string that is fixed for
 * every instance.
 */
using TorneVik.Common;
using TorneVik.Dice.Common;

public class DuplicateDiceGiftEvent : IDomainEvent
{
    public DuplicateDiceGiftEvent()
    {
    }

    public int Quantity { get; set; }
    public string Context
    {
        get
        {
            return "DuplicateDiceGift";
        }
    }

    public string DuplicateDiceItem { get; set; }
}
