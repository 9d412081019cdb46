/*
 * Plain holder for one tutorial step's delegates; any field left unset is null.
 */
using TorneVik.Dice.Common;

public class TutorialStep
{
    public System.Action Execute;
    public System.Action<RollCategory> OnScoreClicked;
    public System.Action ProgressTutorial;
    public System.Action<bool> AllDiceSelected;
    public System.Func<bool> RollCheck;
}
