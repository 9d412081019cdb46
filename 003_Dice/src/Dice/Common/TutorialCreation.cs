using System.Collections.Generic;

namespace Dice.Common
{
    public static class TutorialCreation
    {
        public static List<TutorialTurn> Turns { get; private set; }

        public static void CreateAllTurns(TutorialGameboardViewModel gb, System.Action onTurnFinished)
        {
            Turns = new List<TutorialTurn>();
        }
    }
}
