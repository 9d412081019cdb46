/*
 * Exposes the recommended buddies list and a tooltip visibility flag for the buddies screen. On
 * Start it registers itself with CommonServiceFactory and runs Setup. Setup fetches
 * SuggestedUsersManager, waits until suggested users are available, and then subscribes, so each
 * SuggestedUsers change re-raises RecommendedBuddies. OnDestroy removes that subscription.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TorneVik.Common;
using RentaFen;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using TorneVik.Dice.Common;
 
public class BuddiesViewModel : ViewModel
{

    #region ViewModel Properties and Notifications

    /// <summary>
    /// Builds a new list on each read: the match-of-the-day user first, then suggested users of
    /// type MatchOfTheDay, then PromotedBuddy; other types are left out. Until Setup assigns the
    /// manager it returns an empty sequence.
    /// </summary>
    public IEnumerable<SuggestedUser> RecommendedBuddies
    {
        get
        {
            if (_suggestedUsersManager != null)
            {
                var recos = new List<SuggestedUser>();

                var match = _suggestedUsersManager.MatchOfTheDayUser;
                if (match != null)
                {
                    recos.Add(match);
                }
                recos.AddRange(_suggestedUsersManager.SuggestedUsers.Where(user => user.Type == SuggestedUserType.MatchOfTheDay));
                recos.AddRange(_suggestedUsersManager.SuggestedUsers.Where(user => user.Type == SuggestedUserType.PromotedBuddy));

                return recos;
            }
            else
            {
                return Enumerable.Empty<SuggestedUser>();
            }
        }
    }

    private SuggestedUsersManager _suggestedUsersManager;

    private bool _isTooltipVisible;
    public bool IsTooltipVisible
    {
        get
        {
            return _isTooltipVisible;
        }
    }

    #endregion

    #region Public Methods  

    public BuddiesViewModel()
    {
    }

    protected override void Start()
    {
        base.Start();
        
        CommonServiceFactory.Register(this);

        StartCoroutine(Setup());  
    }

    private IEnumerator Setup()
    {
        _suggestedUsersManager = CommonServiceFactory.GetService<SuggestedUsersManager>();
        // WaitWhile resumes the coroutine on the first frame AreSuggestedUsersAvailable is true,
        // so change notifications are handled only after that.
        yield return new WaitWhile(() => !_suggestedUsersManager.AreSuggestedUsersAvailable); 

        _suggestedUsersManager.OnPropertyChanged += OnSuggestedUsersPropertyChanged;
    }    

    private void OnSuggestedUsersPropertyChanged(string propertyName)
    {
        if (propertyName == "SuggestedUsers")
        {
            RaisePropertyChanged("RecommendedBuddies", RecommendedBuddies);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (_suggestedUsersManager != null)
        {
            _suggestedUsersManager.OnPropertyChanged -= OnSuggestedUsersPropertyChanged;
        }
    }

    /// <summary>
    /// This method is private but reachable through Unity's SendMessageUpwards, which
    /// InviteCellViewModel calls by this name on both show and hide. Each call flips the flag and
    /// raises it.
    /// </summary>
    void ToggleTooltip()
    {
        _isTooltipVisible = !_isTooltipVisible;
        RaisePropertyChanged("IsTooltipVisible", IsTooltipVisible);
    }

	#endregion
}
