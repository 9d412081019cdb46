namespace Dice.Client
{
	public static class EntityExtensions
	{
		/// <summary>
		/// Tells the entity's DomainEntityReceivedEvent listeners that it changed; the same as
		/// Entities&lt;T&gt;.RaiseEntityChanged(entity).
		/// </summary>
		public static void RaiseEntityChanged<T>(this T entity) where T : new()
		{
			Entities<T>.RaiseEntityChanged(entity);
		}
	}
}
