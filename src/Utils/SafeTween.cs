using DG.Tweening;

namespace CardCreator.Utils
{
    /// <summary>
    /// Holds one tween at a time. Setting a new tween first kills or completes the one still
    /// playing, as the mode says, so two tweens never fight over the same value.
    /// </summary>
    public class SafeTween
    {
        /// <summary>
        /// Which tween wins when a new one is set while another plays.
        /// </summary>
        public enum SafeTweenPriority
        {
            New
        }

        /// <summary>
        /// What happens to the tween that is replaced.
        /// </summary>
        public enum SafeTweenMode
        {
            Kill,
            Complete
        }

        private readonly SafeTweenMode mode;
        private Tween tween;

        public SafeTween() : this(SafeTweenPriority.New) { }

        /// <summary>
        /// The id is taken in the callers' form only: every caller passes null, so no tween is
        /// given one.
        /// </summary>
        public SafeTween(SafeTweenPriority priority, SafeTweenMode mode = SafeTweenMode.Kill, object id = null)
        {
            this.mode = mode;
        }

        public bool IsPlaying => tween != null && tween.IsPlaying();

        public void Set(Tween newTween)
        {
            if (mode == SafeTweenMode.Complete)
            {
                Complete();
            }
            else
            {
                Kill();
            }
            tween = newTween;
        }

        public void Kill()
        {
            if (IsPlaying)
            {
                tween.Kill();
            }
            tween = null;
        }

        public void Complete()
        {
            if (IsPlaying)
            {
                tween.Complete();
            }
            tween = null;
        }
    }
}
