/*
 * Animates the tree-climb lobby from an old snowflake count to a new one.
 * PositionLobbyAndSlideToNewRankEnum waits for the lobby cells, builds a score list from them, and
 * then either places the slider statically or starts MoveGameobjectAndScrollLobbyEnum. That
 * coroutine moves the slider toward a target each step, converts the slider position back into a
 * displayed score, and pauses at passed prizes until the manager reports that the reward infos
 * were closed. Slider positions are piecewise linear: each gap between neighbouring cell scores
 * gets an equal share of the 0–1 range.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dice.Client;
using Dice.Client.Modules.DownloadableContent;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

public class TreeClimbLobbyScroller : LobbyScroller<TreeClimbLobbyViewModel, TreeClimbLobbyCellViewModel, TreeClimbLobbyCellModel>
{
	TreeClimbManager _tcManager;
	List<int>        _scoreList;
	bool             _shouldPauseClimb;
	float            _currentNonLinearEndPosition;

	void OnLoaded()
	{
		// _tcManager stays null until this callback runs, and both the climb coroutine and the
		// end-of-climb cleanup call into it.
		ServiceUtility.WaitForService<TreeClimbManager>(tcManager =>
		{
			_tcManager = tcManager;
			SetListeners();
		});
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// If the object is disabled mid-climb, the slider jumps straight to the target and the
		// end-of-climb cleanup runs, which turns vertical scrolling back on.
		if (_climbingCoroutine != null)
		{
			StopCoroutine(_climbingCoroutine);
			_lobby.SliderValue = _currentNonLinearEndPosition;
			OnEndMoveGameobjectAndScrollLobby();
		}
	}

	void Start()
	{
		_lobby = CommonServiceFactory.GetService<Views>().TreeClimbLobbyView;
		Setup();
	}

	void SetListeners()
	{
		_tcManager.OnPropertyChanged += (propertyName) =>
		{
			switch (propertyName)
			{
				// Closing a reward's info panel releases the pause that the climb loop set when it
				// passed that prize.
				case ("TcRewardInfosClosed"):
					_shouldPauseClimb = false;
					break;
			}
		};
	}

	protected override IEnumerator PositionLobbyAndSlideToNewRankEnum(int oldSnowflakeCount, int newSnowflakeCount, int goalCount)
	{
		bool hasAdvanced = newSnowflakeCount > oldSnowflakeCount;

		//Allow cells numbers to become available after OnLoaded, since LobbyScroller checks for list > 0.
		do
		{
			// Polls every 0.1 s until cells are found; the loop yields at least once, even when
			// the cells already exist.
			_lobbyCells = FindLobbyCellViewModels();
			yield return new WaitForSeconds(0.1f);
		} while (_lobbyCells == null || _lobbyCells.Count == 0);

		// The cell scores are reversed, and the lookups below walk this list as ascending; for
		// example, cells scored 100, 50, 20, 0 give 0, 20, 50, 100.
		_scoreList = new List<int>(_lobbyCells.ConvertAll<int>(cell => cell.ScoreInt));
		_scoreList.Reverse();

		var nonLinearStartPosition = ConvertSnowflakeValueToNonLinearSliderPosition(oldSnowflakeCount);

		_me = FindLobbyCellWithIndex(newSnowflakeCount);

		var underZero = oldSnowflakeCount < 0 || newSnowflakeCount < 0;
		var overCount = oldSnowflakeCount > goalCount || newSnowflakeCount > goalCount;
		// A count below zero or above goalCount skips the animation, and so does any count that
		// did not increase.
		var badIndex  = underZero ? true : overCount;

		_lobby.Scrollrect.verticalNormalizedPosition = nonLinearStartPosition;

		if (!hasAdvanced || badIndex)
		{
			_lobby.SliderValue       = nonLinearStartPosition;
			_lobby.ShouldHideScore   = false;
			_lobby.SetVerticalScrolling(true);
		}
		else
		{
			// User scrolling stays off during the climb and is turned back on in
			// OnEndMoveGameobjectAndScrollLobby.
			_lobby.SetVerticalScrolling(false);
			_currentNonLinearEndPosition = ConvertSnowflakeValueToNonLinearSliderPosition(newSnowflakeCount);
			List<int> goalspassed = GetListOfPassedPrizes(oldSnowflakeCount, newSnowflakeCount);
			_climbingCoroutine = StartCoroutine(MoveGameobjectAndScrollLobbyEnum(nonLinearStartPosition, _currentNonLinearEndPosition, goalspassed));
		}

		// Listeners are told whether the count advanced, not whether an animation actually
		// started.
		if (OnLobbyReadyForDisplay != null)
			OnLobbyReadyForDisplay(hasAdvanced);
	}

	protected IEnumerator MoveGameobjectAndScrollLobbyEnum(float startPosition, float endPosition, List<int> goalsPassed)
	{
		int previousScore = -1;
		int currentScore  = -1;

		int segments = _lobbyCells.Count - 1;
		// For example, five cells give four segments of 0.25 each.
		float segmentNormalizedLength = 1.0f / segments;
		float distance = 0;

		_lobby.SliderValue     = startPosition;
		_lobby.ScrollingScore  = true;
		_lobby.ShouldHideScore = false;

		_tcManager.RaiseBeginClimbingEvent();

		yield return new WaitForSeconds(_delayBeforeScrolling);

		do
		{
			// distance is measured before this step's move, so one final pass runs with distance
			// zero, which shows the end score before the loop exits.
			distance                = endPosition - _lobby.SliderValue;
			_lobby.CurrentScore     = CalculateSnowflakeValueForSliderPosition(_lobby.SliderValue, segmentNormalizedLength);

			previousScore = currentScore;
			currentScore = _lobby.CurrentScore;

			//Pause climb when passing goal.
			for (int i = 0; i < goalsPassed.Count; i++)
			{
				// A prize counts as passed when the displayed score crosses it between two passes;
				// because of the break, only the first crossed prize is handled per pass.
				if (previousScore <  goalsPassed[i] && goalsPassed[i] <= currentScore)
				{
					_shouldPauseClimb = true;
					var rewardCell = _lobbyCells.FirstOrDefault<TreeClimbLobbyCellViewModel>(cell => cell.ScoreInt == goalsPassed[i]);
					if (rewardCell != null)
					{
						// The final goal shows the milestone prize without pausing; any other
						// prize pauses the climb until TcRewardInfosClosed arrives.
						if (rewardCell.ScoreInt == _tcManager.CurrentTreeClimb.Goal)
						{
							_lobby.ShowMilestonePrize();
							_shouldPauseClimb = false;
						}
						else
						{
							rewardCell.ShowMilestoneInfos();
						}
					}
					else
						_shouldPauseClimb = false;
					break;
				}
			}

			// Outside the arrival radius, velocity ramps up by _acceleration each step; inside it,
			// velocity scales with the remaining distance but never falls below _acceleration, so
			// the slider still reaches the end.
			if (distance > _arrivalRadius)
				_velocity = Mathf.Clamp(_velocity + _acceleration, 0, _maxVelocity);
			else
				_velocity = Mathf.Clamp(distance / _arrivalSpeedModifier, _acceleration, _maxVelocity);

			_lobby.SliderValue = Mathf.Min(_lobby.SliderValue + _velocity, endPosition);
			// The scroll rect is kept within 0 and 1, so it is not pushed past either end.
			_lobby.Scrollrect.verticalNormalizedPosition = Mathf.Clamp01(_lobby.Scrollrect.verticalNormalizedPosition + _velocity * _scrollBarVelocityModifier); //normalized scrollbar is opposite.

			// When no pause is set, this still costs one frame per step.
			yield return new WaitWhile(() => _shouldPauseClimb);
		}
		while (distance > 0);

		OnEndMoveGameobjectAndScrollLobby();
	}

	protected void OnEndMoveGameobjectAndScrollLobby()
	{
		_lobby.ScrollingScore = false;
		_velocity          = 0;
		_climbingCoroutine = null;
		_lobby.SetVerticalScrolling(true);

		_tcManager.RaiseEndClimbingEvent();
	}

	/// <summary>
	/// Maps a score to a 0–1 position; with scores 0, 20, 50, 100, the value 35 falls in segment 1
	/// (20–50) at its halfway point, so the position is 1/3 + 0.5 × 1/3 = 0.5.
	/// </summary>
	float ConvertSnowflakeValueToNonLinearSliderPosition(int aSnowflakeCount)
	{
		float position = 0;

		if (aSnowflakeCount == _lobbyCells[0].ScoreInt)
			position = 1.0f;
		else if (aSnowflakeCount == 0)
			position = 0;
		else
		{
			int segments = _scoreList.Count - 1;
			float segmentNormalizedLength = 1.0f / segments;

			int preceedingCellIndex = 0;
			// Stopping before the last index keeps preceedingCellIndex + 1 inside the list.
			for (int i = 0; i < segments; i++)
			{
				if (aSnowflakeCount >= _scoreList[i])
					preceedingCellIndex = i;
				else
					break;
			}

			var startScore        = _scoreList[preceedingCellIndex];
			var endScore          = _scoreList[preceedingCellIndex + 1];
			var percentBetweenRow = (float)(aSnowflakeCount - startScore) / (float)(endScore - startScore);

			position = preceedingCellIndex * segmentNormalizedLength + percentBetweenRow * segmentNormalizedLength;
		}

		return position;
	}

	/// <summary>
	/// Does the reverse of the conversion above; with segment length 1/3, position 0.5 subtracts
	/// one segment and leaves about 0.1667, which is half a segment, so the result is Lerp(20, 50,
	/// 0.5) = 35.
	/// </summary>
	int CalculateSnowflakeValueForSliderPosition(float normalizedSliderPosition, float segmentNormalizedLength)
	{
		int snowflakeScore = 0;

		//Move from start
		if (normalizedSliderPosition == 1.0f)
			snowflakeScore = _lobbyCells[0].ScoreInt;
		else if (normalizedSliderPosition == 0.0f)
			snowflakeScore = 0;
		else
		{
			int firstSegmentIndex = 0;
			var sliderPosition    = normalizedSliderPosition;

			// The strict > 0 keeps a position that lies exactly on a boundary at the end of the
			// lower segment, which yields that segment's end score.
			while (sliderPosition - segmentNormalizedLength > 0f)
			{
				firstSegmentIndex++;
				sliderPosition -= segmentNormalizedLength;
			}

			var startScore        = _scoreList[firstSegmentIndex];
			var endScore          = _scoreList[firstSegmentIndex + 1];
			var normalizedWithSegment  = sliderPosition / segmentNormalizedLength;

			snowflakeScore = (int)Mathf.Round(Mathf.Lerp(startScore, endScore, normalizedWithSegment));
		}

		return snowflakeScore;
	}

	/// <summary>
	/// Collects, in list order, the scores s with old &lt; s &lt;= new; for example, old 10 and new
	/// 60 over 0, 20, 50, 100 give 20 and 50, and the loop stops at 100.
	/// </summary>
	List<int> GetListOfPassedPrizes(int oldSnowflakesCount, int newSnowflakesCount)
	{
		List<int> goalsPassed = new List<int>();
		for (int i = 0; i < _scoreList.Count; i++)
		{
			if (oldSnowflakesCount < _scoreList[i] && _scoreList[i] <= newSnowflakesCount)
				goalsPassed.Add(_scoreList[i]);
			else if (_scoreList[i] > newSnowflakesCount)
				break;
		}

		return goalsPassed;
	}
}
