namespace RentaFen
{
    /// <summary>
    /// Animates between two UI 'pages' using an Animator. May be used to create a custom segue
    /// that does not fit into the pattern of one of the predefined segue types.
    /// </summary>
    public class AnimationSegue : Segue
    {
        /// <summary>
        /// Types are registered before base.Begin so the reset happens before capture. The timing
        /// fields are then set on whatever animation instances exist.
        /// </summary>
        public override void Begin()
        {
            RegisterFromAnimationType(typeof(AnimatorAnimation));
            RegisterToAnimationType(typeof(AnimatorAnimation));

            base.Begin();

            foreach (MojoAnimation animation in Animations)
            {
                AnimatorAnimation animatorAnimation = animation as AnimatorAnimation;
                if (animatorAnimation != null)
                {
                    animatorAnimation.SegueTime = segueTime;
                    animatorAnimation.IsAnimationComplete = false;
                }
            }
        }

        /// <summary>
        /// Marks every Animator animation as done, letting Run's finish loop exit.
        /// </summary>
        public void OnSegueComplete()
        {
            foreach (MojoAnimation animation in Animations)
            {
                AnimatorAnimation animatorAnimation = animation as AnimatorAnimation;
                if (animatorAnimation != null)
                {
                    animatorAnimation.IsAnimationComplete = true;
                }
            }
        }

        /// <summary>
        /// Disabling the segue also completes its animations, so Run isn't left waiting forever.
        /// </summary>
        private void OnDisable()
        {
            OnSegueComplete();
        }
    }
}
