/*
 * Runs a chat bubble that hides itself after chatBubbleTime seconds or sooner when swiped upward.
 * OnEnable starts the timed Dismiss coroutine, and OnDisable stops it. Update watches the first
 * touch, and a fast upward swipe stops the timer and hides the bubble at once. Both paths hide it
 * by clearing PvpWageringChatBubble on the parent PVPGameBoardViewModel.
 */
using System.Collections;
using RentaFen;
using UnityEngine;

public class PvpWageringBubbleViewModel : ViewModel {

    private Vector2 _fingerStartPos = Vector2.zero;

    private Vector2 _swipeVec = Vector2.zero;

    public float minSwipeDist = 50;
    public float maxSwipeTime = 0.5f;
    public float chatBubbleTime = 1.5f;
    float _fingerStartTime;
    bool _isSwipe;

    private IEnumerator _dismiss;

    private PVPGameBoardViewModel pvpGameBoardViewModel;
    //------------------------------------------------------------
    // Unity Functions
    //------------------------------------------------------------

    void Update() {
        HandleSwipe();
    }

    private void Awake()
    {
        // The board is looked up once here, so the bubble must sit under a PVPGameBoardViewModel
        // in the hierarchy.
        pvpGameBoardViewModel = gameObject.GetComponentInParent<PVPGameBoardViewModel>();
        
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Keeping the running coroutine in _dismiss stops a second timer from starting while one
        // is still pending.
        if (_dismiss == null)
        {
            _dismiss = Dismiss(chatBubbleTime);
            StartCoroutine(_dismiss);
        }
    }

    void OnDisable()
    {
        // Clearing _dismiss here lets the next OnEnable start a fresh full-length timer.
        stopDismissCoroutine();
    }
    //------------------------------------------------------------
    // Custom Functions
    //------------------------------------------------------------

    void HandleSwipe() {
        HandleTouchSwipe();
    }

    void HandleMouseSwipe()
    {
        if (Input.GetMouseButtonDown(0) && !_isSwipe)
        {
            BeginSwipe(Input.mousePosition);
        }

        if (Input.GetMouseButtonUp(0) && _isSwipe)
        {
            EndSwipe(Input.mousePosition);
        }

    }

    void HandleTouchSwipe()
    {
        if (Input.touchCount > 0)
        {
            // A new Began resets the start point and time even mid-swipe, so only the latest touch
            // counts.
            if (Input.touches[0].phase == TouchPhase.Began)
            {
                BeginSwipe(Input.touches[0].position);
            }

            if (Input.touches[0].phase == TouchPhase.Ended && _isSwipe)
            {
                EndSwipe(Input.touches[0].position);
            }
        }

    }

    void BeginSwipe(Vector2 beginPos)
    {
        _fingerStartPos = beginPos;
        _isSwipe = true;
        _fingerStartTime = Time.time;
    }

    void EndSwipe(Vector2 endPos)
    {
        _swipeVec = endPos - _fingerStartPos;
        _isSwipe = false;
        float dt = Time.time - _fingerStartTime;
        // Screen y grows upward. With minSwipeDist 50 and maxSwipeTime 0.5, a touch from y=100 to
        // y=180 in 0.3 s gives 80 > 50 and 0.3 < 0.5, so it dismisses. A downward or slower swipe
        // does nothing.
        if (dt < maxSwipeTime && _swipeVec.y > minSwipeDist)
        {
            QuickDismiss();
        }
        
    }
    
    void stopDismissCoroutine()
    {
        if (_dismiss != null)
        {
            StopCoroutine(_dismiss);
            _dismiss = null;
        }
    }

    void QuickDismiss(){
        stopDismissCoroutine();
        pvpGameBoardViewModel.PvpWageringChatBubble = false;
    }

    IEnumerator Dismiss(float sec)
    {
        yield return new WaitForSeconds(sec);
        pvpGameBoardViewModel.PvpWageringChatBubble = false;
        // Resetting the handle after the timer fires lets a later OnEnable schedule a new
        // dismissal.
        _dismiss = null;
    }
}
