/*
 * Sets up the weekly challenge lobby scroller, and each time the lobby reports it is ready for
 * display, it recenters the sticky clouds through the end-goal cell's glue element named EndGoal.
 */
using System.Collections.Generic;
using TorneVik.Common;
using UnityEngine;

public class WeeklyChallengeLobbyScroller : LobbyScroller<WeeklyChallengeLobbyViewModel, WeeklyChallengeLobbyCellViewModel, WeeklyChallengeLobbyCellModel>
{
    [SerializeField]
    [Tooltip("The scrolling sticky clouds gameobject")]
    Transform _stickyClouds;
    
    void Start()
    {
        _lobby = CommonServiceFactory.GetService<Views>().WeeklyChallengeLobbyView;
        Setup();
        OnLobbyReadyForDisplay += RecenterStickyClouds;
    }

    /// <summary>
    /// Returns the first VerticalGlueElement named EndGoal among the active children of any
    /// end-goal cell, or null when there is none.
    /// </summary>
    private VerticalGlueElement FindStickyCloudGlueElement(List<WeeklyChallengeLobbyCellViewModel> cells)
    {
        foreach (var cell in cells)
        {
            if(cell.IsEndGoal)
            {
                var glueElements = cell.GetComponentsInChildren<VerticalGlueElement>();
                foreach(var glue in glueElements)
                {
                    if(glue.name == "EndGoal")
                    {
                        return glue;
                    }
                }
            }
        }

        return null;
    }

    private void RecenterStickyClouds(bool ignore)
    {
        // _stickyClouds only gates the call; the transform that gets recentered is whatever the
        // glue element grabbed.
        if(_stickyClouds != null)
        {
            var glue = FindStickyCloudGlueElement(_lobbyCells);
            if (glue != null)
                glue.CenterGrabbedGameobject();
        }
    }
}
