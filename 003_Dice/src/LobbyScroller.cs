/*
 * Abstract base for animating a rank change in a scrolling lobby. Derived classes assign _lobby
 * and call Setup, after which each list update runs PositionLobbyAndSlideToNewRank. That step
 * waits for the tagged cell components to exist. If the rank did not improve, or an index is out
 * of range, it jumps the scroll rect to the new position. Otherwise it detaches the player's cell
 * glue, moves this object to the old cell's height and climbs it upward frame by frame while
 * nudging the scroll rect, then re-glues the cell. Exit, run on disable and destroy, stops the
 * climb and restores the glue.
 */
using System.Collections;
using System.Collections.Generic;
using Dice.Client;
using UnityEngine;
using UnityEngine.UI;
using TorneVik.Client.Services;

public abstract class LobbyScroller<T,U,V> : MonoBehaviour where T : ScrollableLobbyViewModel<V> where U : ScrollableLobbyCellViewModel where V : ScrollableLobbyCellModel
{
    #region Properties
    protected T _lobby;
    protected List<U> _lobbyCells;
    /// <summary>
    /// Current climb speed in world units per frame; reset to 0 when a climb ends.
    /// </summary>
    protected float _velocity;
    protected U _me;
    [SerializeField]
    protected float _acceleration = .35f;
    [SerializeField]
    protected float _maxVelocity = .3f;
    [SerializeField]
    protected float _delayBeforeScrolling = 1.0f;
    [SerializeField]
    protected float _arrivalRadius = 150;
    [SerializeField]
    protected float _arrivalSpeedModifier = 1.5f;
    [SerializeField]
    protected float _scrollBarVelocityModifier = .006f;

    protected Coroutine _climbingCoroutine;
    /// <summary>
    /// Called with hasAdvanced once the lobby has been positioned.
    /// </summary>
    protected System.Action<bool> OnLobbyReadyForDisplay;
    #endregion

    protected void Setup()
    {

        // _lobby must be assigned before this call.
        _lobby.OnListUpdatedCallback += PositionLobbyAndSlideToNewRank;

    }

    protected virtual void OnDisable()
    {
        Exit();
    }

    protected void OnDestroy()
    {
        Exit();
    }

    protected void Exit()
    {
        StopScrolling();
        // Re-enables the glue so an interrupted climb does not leave the player's cell detached.
        if (_me != null)
        {
            FindAndToggleGlue(_me, true);
        }
        _me = null;
    }

    #region Logic

    protected void PositionLobbyAndSlideToNewRank(int oldIndex, int newIndex, int cellCount)
    {
        StartCoroutine(PositionLobbyAndSlideToNewRankEnum(oldIndex, newIndex, cellCount));
    }

    protected virtual IEnumerator PositionLobbyAndSlideToNewRankEnum(int oldIndex, int newIndex, int cellCount)
    {
        // A smaller index means the player moved up the list.
        var hasAdvanced = newIndex < oldIndex;
        // When advancing, this uses the old index, otherwise the new one. For example, oldIndex 7,
        // newIndex 3 and cellCount 10 give 1 - 8/10 = 0.2. Index 0 maps near 1, the top.
        var normalizedPosition = 1 - ((float)(hasAdvanced ? oldIndex : newIndex) + 1) / cellCount;
        // Waits at least 0.1 s, then polls every 0.1 s until some tagged cell is found. It keeps
        // polling for as long as none appear.
        do  //find cells
        {
            _lobbyCells = FindLobbyCellViewModels();
            yield return new WaitForSeconds(0.1f);
        }
        while (_lobbyCells == null || _lobbyCells.Count == 0);

        _me = FindLobbyCellWithIndex(newIndex);

        // Out-of-range indices skip the climb and just position the list.
        var badIndex = oldIndex < 0 || newIndex < 0 || oldIndex >= cellCount || newIndex >= cellCount;
        if (hasAdvanced == false || badIndex)
        {
            _lobby.Scrollrect.verticalNormalizedPosition = normalizedPosition;
            _lobby.SetVerticalScrolling(true);
        }
        else //advance player cells
        {
            var startCell = FindLobbyCellWithIndex(oldIndex);
            FindAndToggleGlue(_me, false);
            _lobby.Scrollrect.verticalNormalizedPosition = normalizedPosition;
            // Turns off user scrolling so it cannot fight the climb; it is turned back on when the
            // climb ends.
            _lobby.SetVerticalScrolling(false);
            MoveMeCellToStartCell(startCell);
            _climbingCoroutine = StartCoroutine(MoveGameobjectAndScrollLobbyEnum(startCell, _me));
        }
        if (OnLobbyReadyForDisplay != null)
        {
            OnLobbyReadyForDisplay(hasAdvanced);
        }
    }

    protected U FindLobbyCellWithIndex(int index)
    {
        foreach (var cell in _lobbyCells)
        {
            if (cell.Index == index)
            {
                return cell;
            }
        }
        return null;
    }

    protected IEnumerator MoveGameobjectAndScrollLobbyEnum(U startCell, U endCell)
    {
        var distance = 0f;
        yield return new WaitForSeconds(_delayBeforeScrolling);
        do
        {
            distance = endCell.transform.position.y - transform.position.y;
            // Far away, speed grows by _acceleration each frame up to _maxVelocity. Inside
            // _arrivalRadius it is distance / _arrivalSpeedModifier, capped at _maxVelocity: a
            // distance of 0.3 gives 0.2. Negative results clamp to 0.
            if (distance > _arrivalRadius)
            {
                _velocity = Mathf.Clamp(_velocity + _acceleration, 0, _maxVelocity);
            }
            else
            {
                _velocity = Mathf.Clamp(distance / _arrivalSpeedModifier, 0, _maxVelocity);
            }
            transform.Translate(0, _velocity, 0);
            // The list scrolls along only while it is not pinned at the top or bottom.
            if (!Mathf.Approximately(_lobby.Scrollrect.verticalNormalizedPosition, 0f) && !Mathf.Approximately(_lobby.Scrollrect.verticalNormalizedPosition, 1f))
            {
                _lobby.Scrollrect.verticalNormalizedPosition += (_velocity * _scrollBarVelocityModifier);
            }
            yield return null;
        }
        while (distance > 0);
        _velocity = 0;
        FindAndToggleGlue(endCell, true);
        _climbingCoroutine = null;
        _lobby.SetVerticalScrolling(true);
    }

    protected void MoveMeCellToStartCell(U startCell)
    {
        var pos = startCell.transform.position;
        // Only the height is copied; x and z stay as they were.
        transform.position = new Vector3(transform.position.x, pos.y, transform.position.z);
    }

    #endregion

    protected void StopScrolling()
    {
        if (_climbingCoroutine != null)
        {
            StopCoroutine(_climbingCoroutine);
        }
    }


    #region Utility

    protected List<U> FindLobbyCellViewModels()
    {
        var list = new List<U>();
        // FindGameObjectsWithTag returns active objects only. Objects without a U component are
        // skipped.
        var gameObjects = GameObject.FindGameObjectsWithTag("LobbyCell");
        foreach (var o in gameObjects)
        {
            var component = o.GetComponent<U>();
            if (component != null)
            {
                list.Add(component);
            }
        }
        return list;
    }

    protected void FindAndToggleGlue(U elementMe, bool enable)
    {
        // Includes inactive children, but toggles only glue elements with the two names below.
        var glues = elementMe.GetComponentsInChildren<VerticalGlueElement>(true);
        foreach (var glue in glues)
        {
            if (glue.name == "GlueBelowClouds" || glue.name == "GlueAboveClouds")
            {
                glue.enabled = enable;
            }
        }
    }
    /// <summary>
    /// Returns the first cell flagged IsMe, or null if there is none.
    /// </summary>
    protected U FindElementMe(List<U> cells)
    {
        foreach (var cell in cells)
            if (cell.IsMe)
                return cell;
        return null;
    }

    #endregion

}
