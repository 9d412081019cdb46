namespace Dice.Client
{
	using TorneVik.Common;
	using TorneVik.Client.Services;
	using TorneVik.Dice.Common;

	public static class Entities<T> where T : new()
	{
		// We reference this same event object for each type of entity - the
		// caller should assume this event object will ONLY be valid for the
		// duration of the event handler
		static readonly DomainEntityReceivedEvent<T> _event = new DomainEntityReceivedEvent<T>();

		/// <summary>
		/// A nested raise for the same T overwrites Entity while outer handlers are still running.
		/// </summary>
		public static void RaiseEntityChanged(T entity)
		{
			_event.Entity = entity;
			DomainEvents.Raise(_event);
		}
	}
}
