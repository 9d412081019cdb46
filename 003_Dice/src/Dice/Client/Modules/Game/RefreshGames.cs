/*
 * Implements pull-to-refresh for a scrolling list. RefreshGame measures how far the content has
 * been dragged below its resting position and fades in a loading cell to match. Once the pull is
 * nearly at the threshold, it starts a coroutine that asks the games and towers managers to
 * update, then waits for both of their property-changed notifications or a timeout. The resting
 * position comes from InitAfterLayout, at start and after each screen layout change, so pulls are
 * measured against the current layout. _isRefreshing is the shared state that keeps a second
 * refresh from starting while one is running.
 */
using RentaFen;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TorneVik.Client.Services;
using TorneVik.Common;

namespace Dice.Client.Modules.Game
{
    public class RefreshGames : MonoBehaviour
    {
        /// <summary>
        /// Pull distance in content local units that maps to full progress; a pull past 0.95 of it
        /// (123.5) starts the refresh.
        /// </summary>
        private const float _refreshScrollThreshold = 130f;

        public GameObject _loadingCell;
        public Image _loadingCellImage;
        private ScrollRect _scrollRect;
        private RectTransform _scrollRectContents;
        private float _contentsStartPosition;
        /// <summary>
        /// Both flags are set by the manager callbacks and cleared when a refresh ends, so each
        /// refresh waits for fresh notifications from both managers.
        /// </summary>
        private bool _gamesUpdated;
        private bool _towersUpdated;
        private GamesManager _gamesManager;
        private TowersManager _towersManager;
        private bool _isRefreshing;
        private IDomainEventHandler<ScreenLayoutChangedEvent> _layoutChangedHandler;

        private void Start()
        {
            _gamesManager = CommonServiceFactory.GetService<GamesManager>();
            _towersManager = CommonServiceFactory.GetService<TowersManager>();
            _gamesManager.OnPropertyChanged += OnGamesManagerPropertyChanged;
            _towersManager.OnPropertyChanged += OnTowersManagerPropertyChanged;
            _scrollRect = GetComponentInChildren<ScrollRect>();
            _scrollRectContents = _scrollRect.content;
            _loadingCell.SetActive(false);

            // Records the baseline after layout has had a frame to run; without it the baseline
            // stays 0 and pull height would be measured from the wrong place.
            StartCoroutine(InitAfterLayout());

            // A layout change can move the content, so the baseline is taken again each time.
            _layoutChangedHandler = DomainEvents.RegisterDomainEventHandler<ScreenLayoutChangedEvent>((evt) =>
            {
                StartCoroutine(InitAfterLayout());
            });
        }

        private void OnDestroy()
        {
            // Unregisters the layout handler so it no longer starts coroutines on a destroyed
            // component.
            DomainEvents.UnregisterDomainEventHandler(_layoutChangedHandler);
        }

        IEnumerator InitAfterLayout()
        {
            // Each scroll-to-top waits a frame first, so the position is set after the pending
            // layout pass. verticalNormalizedPosition 1 is the top of the list. The y read at the
            // end is the baseline RefreshGame subtracts from.
            yield return null;
            _scrollRect.verticalNormalizedPosition = 1;
            yield return null;
            _scrollRect.verticalNormalizedPosition = 1;
            _contentsStartPosition = _scrollRectContents.localPosition.y;
        }

        public void OnGamesManagerPropertyChanged(string property)
        {
            if (property == "Games")
                _gamesUpdated = true;
        }

        public void OnTowersManagerPropertyChanged(string property)
        {
            if (property == "Towers")
                _towersUpdated = true;
        }

        private IEnumerator UpdateGames()
        {
            _isRefreshing = true;
            // Taking part in layout with a minimum height of 80 gives the loading cell a visible
            // row while refreshing; it is excluded from layout again at the end.
            _loadingCell.GetComponent<LayoutElement>().ignoreLayout = false;
            _loadingCell.GetComponent<LayoutElement>().minHeight = 80;

            _gamesManager.UpdateGameSummaries();
            _towersManager.UpdateTowers(null);

            var startTime = Time.time;

            // Wait to start so the "Refreshing..." state is visible
            var minTime = startTime + 1.5f;
            yield return new WaitWhile(() =>
            {
                return Time.time < minTime;
            });

            // Wait for servers to respond (or time out)
            yield return new WaitWhile(() =>
            {
                // Stops waiting once both flags are set, or 20 seconds after the request (the
                // 1.5-second minimum counts toward this), whichever comes first.
                return (!_gamesUpdated || !_towersUpdated) && Time.time - startTime < 20f;
            });

            _loadingCellImage.color = new Color(1f, 1f, 1f, 0f);
            // Wait for user to lift their finger so the cell doesn't move while calculating new position
            yield return new WaitWhile(() =>
            {
                return MojoApplication.Instance.Input.IsPointerDown;
            });

            // Clearing _isRefreshing last re-enables RefreshGame only after the cell is hidden and
            // the flags are reset.
            _loadingCell.SetActive(false);
            _gamesUpdated = false;
            _towersUpdated = false;
            _isRefreshing = false;
            _loadingCell.GetComponent<LayoutElement>().ignoreLayout = true;
        }

        public void RefreshGame()
        {
            float progress = 0;
            // A positive height means the content is dragged down past its baseline. For example,
            // a pull of 65 gives progress 0.5, and a pull of 130 or more clamps to 1.
            float height = _contentsStartPosition - _scrollRectContents.localPosition.y;

            // Only handle the case for trying to get it to refresh
            if (height > 0f)
            {
                progress = Mathf.Clamp(height / _refreshScrollThreshold, 0f, 1f);
            }

            // A new refresh or fade happens only while the finger is down and no refresh is
            // running; a zero or upward pull leaves progress at 0 and falls through.
            if (!_isRefreshing && progress > Mathf.Epsilon && MojoApplication.Instance.Input.IsPointerDown)
            {
                _loadingCell.SetActive(true);

                if (progress > 0.95f)
                {
                    // Once threashold is met, find games and show animation.
                    _loadingCellImage.color = new Color(1f, 1f, 1f, 1f);
                    // The coroutine runs on the games manager, so its lifetime follows that object
                    // rather than this component.
                    _gamesManager.StartCoroutine(UpdateGames());
                }
                else
                {
                    // Otherwise, show the cell and fade it in corralation with touch pull height
                    _loadingCellImage.color = new Color(1f, 1f, 1f, progress);
                }


            }
            else if (_loadingCell.activeInHierarchy && !_isRefreshing)
            {
                // A partly pulled cell is hidden when the finger lifts or the pull returns to
                // rest, but never while a refresh controls it.
                _loadingCell.SetActive(false);
            }
        }
    }
}
