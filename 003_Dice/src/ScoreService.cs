/*
 * Exposes three inspector-set scoring values (the Yahtzee bonus, the upper-cell bonus threshold
 * and the upper-cell bonus) through read-only properties, and registers itself with
 * CommonServiceFactory in Awake.
 */
using UnityEngine;
using TorneVik.Common;


public class ScoreService : MonoBehaviour {

    [SerializeField]
    private int _yahtzeeBonus;

    [SerializeField]
    private int _upperCellBonusThreshold;

    [SerializeField]
    private int _upperCellBonus;

    void Awake() {
        CommonServiceFactory.Register<ScoreService>(this);
    }

    public int YahtzeeBonus {
        get {
            return _yahtzeeBonus;
        }
    }

    public int UpperCellBonusThreshold {
        get {
            return _upperCellBonusThreshold;
        }
    }

    public int UpperCellBonus {
        get {
            return _upperCellBonus;
        }
    }
}
