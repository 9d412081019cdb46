/*
 * Domain event payload with a presented lesson, whether it was skipped, and the current step.
 */
using TorneVik.Common;

namespace Dice.Client
{
    public class FtueLessonPresentedEvent : IDomainEvent
    {
        public FtueLessonModel Lesson { get; set; }
        public bool WasSkipped { get; set; }
        public int CurrentStep { get; set; }
    }
}
