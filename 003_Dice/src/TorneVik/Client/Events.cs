using System.Collections.Generic;
using TorneVik.Common;

namespace TorneVik.Client.Services
{
    /// <summary>Raised once TorneVikServices.Initialize has registered the services.</summary>
    public class TorneVikServicesInitializedEvent : IDomainEvent
    {
    }

    /// <summary>Raised by UserService after every successful login, account creation or switch.</summary>
    public class UserLoggedInEvent : IDomainEvent
    {
        public bool IsNewUser { get; set; }
        public InventoryAdjustmentDto FacebookConnectIncentives { get; set; }
    }

    /// <summary>Raised when requests start failing for lack of a connection, and when one gets through again.</summary>
    public class ConnectivityChangedEvent : IDomainEvent
    {
        public bool IsOnline { get; set; }
    }

    /// <summary>Raised while a request waits on a busy service (503 replies), and when the wait ends.</summary>
    public class ServiceWaitEvent : IDomainEvent
    {
        public bool IsWaiting { get; set; }
    }

    /// <summary>Raised when FeatureService's client version changes.</summary>
    public class VersionUpdatedEvent : IDomainEvent
    {
        public ClientVersion Version { get; set; }
    }

    /// <summary>Raised when InventoryService replaces or changes the inventory.</summary>
    public class InventoryUpdatedEvent : IDomainEvent
    {
        public Inventory Inventory { get; set; }
    }

    /// <summary>Raised for each item whose quantity changed.</summary>
    public class InventoryItemUpdatedEvent : IDomainEvent
    {
        public InventoryItem InventoryItem { get; set; }
        public int PreviousQuantity { get; set; }
    }
}

namespace TorneVik.Client
{
    /// <summary>Raised when attaching a Facebook account earned the user the connect awards.</summary>
    public class UserReceivedFacebookConnectAwardsEvent : IDomainEvent
    {
        public List<LineItemAdjustmentDto> Adjustments { get; set; }
    }
}
