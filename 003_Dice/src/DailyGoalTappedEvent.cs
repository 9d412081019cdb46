/*
 * Domain event that carries a single AchievementWithProgress in a public field.
 */
using TorneVik.Common;

public class DailyGoalTappedEvent : IDomainEvent
{
	public AchievementWithProgress achievement;
	
    public DailyGoalTappedEvent(AchievementWithProgress achievement)
    {
		this.achievement = achievement;
    }
}
