/// <summary>
/// A handler of one kind of domain event. DomainEvents.RegisterDomainEventHandler returns one for a
/// delegate; RegisterDomainEventHandlers(assembly) creates every class implementing it.
/// </summary>
public interface IDomainEventHandler<T>
{
    void Handle(T domainEvent);
}
