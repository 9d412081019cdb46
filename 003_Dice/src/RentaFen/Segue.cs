/*
 * Runs an animated transition from one view (From) to another (To) by adding animation components
 * to its own GameObject and driving them as coroutines. Subclasses register animation types and
 * then call base.Begin. Begin fixes the duration, notifies both views and records their pivots,
 * positions and rotations. It also places To just after From among siblings and creates fresh
 * animation instances from the registered types and the extra enum lists. Run starts each
 * animation on the application object, activates the views on its first pass and polls until all
 * finish. End then restores the recorded transforms, hides or deactivates From, notifies both
 * views and destroys the animation components. End also destroys segues made by GetSegue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RentaFen
{
    /// <summary>
    /// Creates an animated transition between two UI 'pages', during which nothing happens. 
    /// Supports more complicated transitions by applying 'MojoAnimation' components to the segue.
    /// </summary>
    public class Segue : MonoBehaviour
    {
        /// <summary>
        /// The duration, in seconds, that the entire animated segue should take to complete
        /// </summary>
        [Tooltip("The duration, in seconds, that the entire animated segue should take to complete")]
        public float segueTime = 0.0f;

        /// <summary>
        /// Additional animations that will be played on the object being segued to, in addition to those already provided by the segue itself, if any
        /// </summary>
        [Tooltip("Additional animations that will be played on the object being segued to, in addition to those already provided by the segue itself, if any")]
        public Animations[] extraInAnimations;

        /// <summary>
        /// Additional animations that will be played on the object being segued from, in addition to those already provided by the segue itself, if any
        /// </summary>
        [Tooltip("Additional animations that will be played on the object being segued from, in addition to those already provided by the segue itself, if any")]
        public Animations[] extraOutAnimations;
        
        /// <summary>
        /// Set from Time.time in Begin, for use by derived segues.
        /// </summary>
        protected float beginTime;
        
        /// <summary>
        /// Pivots and positions recorded in Begin; End writes them back, so animations can change
        /// them freely during the run.
        /// </summary>
        protected Vector2 origFromPivot;
        protected Vector2 origToPivot;
        protected Vector2 origFromPosition;
        protected Vector2 origToPosition;
        /// <summary>
        /// Fetched in Begin. toRectxform is reset to null when there is no To, while fromRectxform
        /// keeps its last value when there is no From.
        /// </summary>
        protected RectTransform fromRectxform;
        protected RectTransform toRectxform;
        protected Rect origFromRect;
        protected Rect origToRect;

        /// <summary>
        /// Local rotations recorded in Begin and restored in End.
        /// </summary>
        private Vector3 origFromEulers;
        private Vector3 origToEulers;

        /// <summary>
        /// Animation types registered by subclasses; each type is instantiated once per Begin for
        /// its side, and duplicates collapse in the set.
        /// </summary>
        private HashSet<Type> fromAnimationTypes = new HashSet<Type>();
        private HashSet<Type> toAnimationTypes = new HashSet<Type>();
        /// <summary>
        /// Instances created by the latest Begin. Both are null before the first Begin and after
        /// ResetAnimations, which is how ResetAnimations knows whether there is anything to
        /// destroy.
        /// </summary>
        private HashSet<MojoAnimation> fromAnimations;
        private HashSet<MojoAnimation> toAnimations;
        /// <summary>
        /// Set only by GetSegue; it makes End destroy this component.
        /// </summary>
        private bool isTemporary;
        /// <summary>
        /// Duration settled by the first Begin. Later Begins restore segueTime from it, so any
        /// value written to segueTime after the first Begin is overridden.
        /// </summary>
        private float origSegueTime;

        /// <summary>
        /// When true, Run moves To after From among the siblings (or moves their parents) once the
        /// views are activated.
        /// </summary>
        public bool applySortingOrders = false;

        public virtual IEnumerator Run()
        {
            bool hasActivated = false;
            // Begin must run first, because Animations enumerates the sets that Begin creates; the
            // list is a fixed snapshot for the loops below.
            List<MojoAnimation> animations = new List<MojoAnimation>(Animations);
            for (int i = 0; i < animations.Count; i++)
            {
                MojoAnimation anim = animations[i];
                anim.ReverseEdge = ReverseEdge;
                anim.Duration = segueTime;
                anim.Begin();
                // Each animation coroutine runs on the application object rather than on this
                // segue.
                anim.RunAnimationRoutine = ((MonoBehaviour)MojoApplication.Instance).StartCoroutine(anim.Run());
            }

            bool isFinished = false;
            // Polls once per frame until every animation reports IsFinished. With no animations,
            // the views are activated and End runs without waiting a frame.
            while (!isFinished)
            {
                isFinished = true;
                for (int i = 0; i < animations.Count; i++)
                {
                    if (!animations[i].IsFinished)
                    {
                        isFinished = false;
                        break;
                    }
                }

                if (!isFinished)
                {
                    yield return null;
                }

                // Runs once, on the first pass, after the first frame's wait if any animation is
                // still running.
                if (!hasActivated)
                {
                    if (From != null)
                    {
                        From.gameObject.SetActive(true);
                    }

                    if (To != null)
                    {
                        // A view that stays active when out is only marked visible here; End
                        // likewise marks such a From invisible instead of deactivating it.
                        if (To.stayActiveWhenOut)
                        {
                            To.IsVisible = true;
                        }
                        To.gameObject.SetActive(true);
                    }

                    if (applySortingOrders) SetSortOrder(From, To);

                    hasActivated = true;
                }
            }

            End();
        }

        /// <summary>
        /// When both views share a parent and To sits earlier, To moves to From's index, which puts
        /// To after From so it draws on top. Example: From at 3 and To at 1 gives To 3 and From 2.
        /// Views with different parents but a shared grandparent have their parents reordered the
        /// same way.
        /// </summary>
        void SetSortOrder(ViewModel from, ViewModel to)
        {
            if (from != null && to != null)
            {
                if (from.transform.parent == to.transform.parent)
                {
                    if (to.transform.GetSiblingIndex() < from.transform.GetSiblingIndex())
                    {
                        to.transform.SetSiblingIndex(from.transform.GetSiblingIndex());
                    }
                }
                else if (from.transform.parent != null && to.transform.parent != null &&
                         from.transform.parent.parent == to.transform.parent.parent &&
                         to.transform.parent.GetSiblingIndex() < from.transform.parent.GetSiblingIndex())
                {
                    to.transform.parent.SetSiblingIndex(from.transform.parent.GetSiblingIndex());
                }
            }
        }

        /// <summary>
        /// The ViewModel that is being segued from. May be null.
        /// </summary>
        /// <value>The segue from.</value>
        public ViewModel From { get; internal set; }

        /// <summary>
        /// The ViewModel that is being segued to. May be null.
        /// </summary>
        /// <value>The segue to.</value>
        public ViewModel To { get; internal set; }

        /// <summary>
        /// True if the segue is being played in reverse order, such as when the user navigates the back stack.
        /// </summary>
        /// <value><c>true</c> if reverse edge; otherwise, <c>false</c>.</value>
        public bool ReverseEdge { get; internal set; }

        public static T GetSegue<T>(GameObject to) where T : Segue
        {
            // The GameObject is passed through ViewModel.EnsureViewController to get the target
            // view; From is left null.
            return GetSegue<T>(null, ViewModel.EnsureViewController(to));
        }

        public static T GetSegue<T>(ViewModel to) where T : Segue
        {
            return GetSegue<T>(null, to);
        }

        /// <summary>
        /// Each call adds a new T to the application object. The call does not start the segue, and
        /// End destroys it because isTemporary is set; the default(T) value is overwritten at once.
        /// </summary>
        public static T GetSegue<T>(ViewModel from, ViewModel to) where T : Segue
        {
            T segue = default(T);
            segue = ((MonoBehaviour)MojoApplication.Instance).gameObject.AddComponent<T>();
            segue.From = from;
            segue.To = to;

            //  Since this is a temporary instance of a segue that was created at runtime and
            //  not set up to be reused, destroy it once it finishes
            segue.isTemporary = true;

            return segue;
        }

        /// <summary>
        /// Begins the transition.
        /// </summary>
        public virtual void Begin()
        {
            // Example: a first Begin with segueTime 0 sets 1 second and stores 1; later Begins
            // restore that 1 before the check.
            if (origSegueTime > 0f)
            {
                segueTime = origSegueTime;
            }

            //  All segues should have at least some non-zero time
            if (segueTime <= 0f)
            {
                segueTime = 1f;
            }

            origSegueTime = segueTime;

            if (From != null)
            {
                From.HandleSegueBegin();
                From.RaiseTrigger("SegueOutBegin");
            }

            if (To != null)
            {
                To.HandleSegueBegin();
                To.RaiseTrigger("SegueInBegin");
            }

            //  Set up data needed for animations
            beginTime = Time.time;
            // Forces a layout pass so the rects and positions recorded below match the current
            // layout.
            Canvas.ForceUpdateCanvases();

            if (From != null)
            {
                fromRectxform = From.GetComponent<RectTransform>();
                origFromPivot = fromRectxform.pivot;
                origFromPosition = fromRectxform.anchoredPosition;
                origFromRect = fromRectxform.rect;
            }

            if (To != null)
            {
                toRectxform = To.GetComponent<RectTransform>();
                origToPivot = toRectxform.pivot;
                origToPosition = toRectxform.anchoredPosition;
                origToRect = toRectxform.rect;
            }
            else
            { 
                toRectxform = null;
            }

            if (From != null)
            {
                origFromEulers = fromRectxform.localEulerAngles;
            }

            if (To != null)
            {
                origToEulers = toRectxform.localEulerAngles;
            }

            //  If we're going to be monkeying with the Z axis later on, we need to put the 'To' object above the parent in sibling
            //  order, or else it will be visually occluded by the 'From'
            if (To != null && From != null)
            {
                // Only siblings are reordered. Example: with From at index 2, To is set to index
                // 3, which puts it after From.
                if (fromRectxform.parent == toRectxform.parent)
                {
                    int index = fromRectxform.GetSiblingIndex();
                    toRectxform.SetSiblingIndex(index + 1);
                }
            }

            RealizeAnimations();
        }

        /// <summary>
        /// Creates a fresh set of animation components on each side that has a view: the registered
        /// types, then the extra ones, aimed at that view (out of From, into To).
        /// </summary>
        private void RealizeAnimations()
        {
            // Destroys the animation components left from an earlier run before new ones are
            // created, so repeated segues do not pile up components.
            ResetAnimations();
            fromAnimations = new HashSet<MojoAnimation>();
            toAnimations = new HashSet<MojoAnimation>();
            if (From != null)
            {
                // A side without a view gets no animations, so a segue with only To animates only
                // the incoming view.
                RealizeAnimationInstances(fromAnimationTypes, fromAnimations);
                RealizeAnimationInstances(extraOutAnimations, fromAnimations);
            }
            if (To != null)
            {
                RealizeAnimationInstances(toAnimationTypes, toAnimations);
                RealizeAnimationInstances(extraInAnimations, toAnimations);
            }
            // From-side animations act on From's RectTransform and run outward; To-side animations
            // act on To's and run inward.
            foreach (MojoAnimation animation in fromAnimations)
            {
                animation.Target = fromRectxform;
                animation.Direction = AnimationDirection.Out;
            }
            foreach (MojoAnimation animation in toAnimations)
            {
                animation.Target = toRectxform;
                animation.Direction = AnimationDirection.In;
            }
        }

        /// <summary>
        /// Resets From and To in place before the visibility changes, so the next segue starts from
        /// the recorded layout.
        /// </summary>
        protected virtual void End()
        {
            if (From != null)
            {
                fromRectxform.pivot = origFromPivot;
                fromRectxform.anchoredPosition = origFromPosition;
                fromRectxform.localEulerAngles = origFromEulers;
            }

            if (To != null)
            {
                toRectxform.pivot = origToPivot;
                toRectxform.anchoredPosition = origToPosition;
                toRectxform.localEulerAngles = origToEulers;
            }

            if (From != null)
            {
                if (From.stayActiveWhenOut)
                {
                    From.IsVisible = false;
                }
                else
                {
                    fromRectxform.gameObject.SetActive(false);

                    // Reads fromRectxform.parent without a null check, so this path requires From
                    // to have a parent transform.
                    ViewModelVisibilityGroup parentGroup = fromRectxform.parent.GetComponent<ViewModelVisibilityGroup>();
                    if (parentGroup != null)
                    {
                        parentGroup.HandleChildViewModelVisible(From, false);
                    }
                }

                From.HandleSegueComplete();
            }

            if (To != null)
            {
                To.HandleSegueComplete();
                To.RaiseTrigger("SegueInEnd");
            }

            // Removes this run's animation components; Unity carries out Destroy at the end of the
            // frame.
            ResetAnimations();

            //  If this is a temporary inline segue, destroy it now
            if (isTemporary)
            {
                Destroy(this);
            }
        }

        /// <summary>
        /// Does nothing while both sets are null, as before the first Begin or after a reset.
        /// Otherwise it destroys every instance in both sets and nulls them.
        /// </summary>
        private void ResetAnimations()
        {
            if (fromAnimations != null || toAnimations != null)
            {
                foreach (MojoAnimation animation in Animations)
                {
                    Destroy(animation);
                }

                fromAnimations = null;
                toAnimations = null;
            }
        }

        /// <summary>
        /// Calls ResetAnimations first so instances from an earlier run are discarded. The set
        /// keeps each type once, so registering the same type on every Begin adds nothing.
        /// </summary>
        protected void RegisterFromAnimationType(Type t)
        {
            ResetAnimations();

            if (!fromAnimationTypes.Contains(t))
            {
                fromAnimationTypes.Add(t);
            }
        }

        protected void RegisterToAnimationType(Type t)
        {
            ResetAnimations();

            if (!toAnimationTypes.Contains(t))
            {
                toAnimationTypes.Add(t);
            }
        }

        /// <summary>
        /// The animation instances Begin realized; enumerate them after Begin.
        /// </summary>
        protected IEnumerable<MojoAnimation> FromAnimations
        {
            // The backing set is null before the first Begin and after End, so enumeration is only
            // valid between those calls.
            get
            {
                foreach (MojoAnimation animation in fromAnimations)
                {
                    yield return animation;
                }
            }
        }

        protected IEnumerable<MojoAnimation> ToAnimations
        {
            get
            {
                foreach (MojoAnimation animation in toAnimations)
                {
                    yield return animation;
                }
            }
        }

        /// <summary>
        /// Yields the From-side instances first, then the To-side ones.
        /// </summary>
        protected IEnumerable<MojoAnimation> Animations
        {
            get
            {
                foreach (MojoAnimation animation in FromAnimations)
                {
                    yield return animation;
                }

                foreach (MojoAnimation animation in ToAnimations)
                {
                    yield return animation;
                }
            }
        }

        /// <summary>
        /// Adds one component per type to this GameObject. When AddComponent does not return a
        /// MojoAnimation, the error is logged and nothing is added to the set.
        /// </summary>
        private void RealizeAnimationInstances(IEnumerable<Type> types, ICollection<MojoAnimation> instances)
        {
            foreach (Type type in types)
            {
                MojoAnimation instance = gameObject.AddComponent(type) as MojoAnimation;
                if (instance == null)
                {
                    Debug.LogError("Failed to create animation of type [" + type + "] - this probably isn't a valid Type to use as an animation!");
                    continue;
                }

                instances.Add(instance);
            }
        }

        /// <summary>
        /// Maps each Animations value to its component type. A value with no matching case is
        /// logged and skipped, and a value listed twice creates two components.
        /// </summary>
        private void RealizeAnimationInstances(Animations[] animations, ICollection<MojoAnimation> instances)
        {
            if (animations != null)
            {
                foreach (Animations a in animations)
                {
                    Type type = null;

                    if (a == RentaFen.Animations.Fold)
                    {
                        type = typeof(FoldAnimation);
                    }
                    else if (a == RentaFen.Animations.Flip)
                    {
                        type = typeof(FlipAnimation);
                    }
                    else if (a == RentaFen.Animations.Bounce)
                    {
                        type = typeof(BounceAnimation);
                    }
                    else if (a == RentaFen.Animations.Fade)
                    {
                        type = typeof(FadeAnimation);
                    }
                    else if (a == RentaFen.Animations.Pop)
                    {
                        type = typeof(PopAnimation);
                    }
                    else if (a == RentaFen.Animations.Screech)
                    {
                        type = typeof(ScreechAnimation);
                    }
                    else if (a == RentaFen.Animations.Shake)
                    {
                        type = typeof(ShakeAnimation);
                    }
                    else if (a == RentaFen.Animations.Stretch)
                    {
                        type = typeof(StretchAnimation);
                    }
                    else if (a == RentaFen.Animations.Swing)
                    {
                        type = typeof(SwingAnimation);
                    }
                    else if (a == RentaFen.Animations.Wipe)
                    {
                        type = typeof(WipeAnimation);
                    }
                    else if (a == RentaFen.Animations.Slide)
                    {
                        type = typeof(SlideAnimation);
                    }
                    else if (a == RentaFen.Animations.Animator)
                    {
                        type = typeof(AnimatorAnimation);
                    }
                    else if (a == RentaFen.Animations.LayoutHeight)
                    {
                        type = typeof(LayoutHeightAnimation);
                    }
                    else
                    {
                        Debug.LogError("Unrecognized animation type: " + a);
                    }

                    if (type != null)
                    {
                        MojoAnimation instance = gameObject.AddComponent(type) as MojoAnimation;
                        if (instance == null)
                        {
                            Debug.LogError("Failed to create animation of type [" + type + "] - this probably isn't a valid Type to use as an animation!");
                        }
                        else
                        {
                            instances.Add(instance);
                        }
                    }
                }
            }
        }
    }
}
