using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Utils.DelegateUtils;

/// <summary>
/// The panel's show/hide animation class.
/// </summary>
public class PanelExpandAnimator : MonoBehaviour 
{
    /// <summary>
    /// The panel's default animation speed.
    /// </summary>
    public const float kDefaultAnimationSpeed = 20f;

    /// <summary>
    /// Reference to the object's rect transform for applying the visual changes.
    /// </summary>
    private RectTransform rTransf;
    /// <summary>
    /// The object's state
    /// </summary>
    public AnimatorState State { get; private set; }
    /// <summary>
    /// The display animation direction
    /// </summary>
    private AnimationDirection direction;
    /// <summary>
    /// The animation speed, distance unit per sec.
    /// </summary>
    private float animationSpeed = 10f;
    /// <summary>
    /// A block to invoke when animation done.
    /// </summary>
    private CallbackBlock animationCompletion;

    /// <summary>
    /// Do the initial setup
    /// </summary>
    /// <param name="panelRTransf">The panel transform reference.</param>
    /// <param name="direction">Direction of the animation.</param>
    /// <param name="animationSpeed">Speed of the animation in units per sec.</param>
    public void Setup(RectTransform panelRTransf, AnimationDirection direction, float animationSpeed = kDefaultAnimationSpeed)
    {
        rTransf = panelRTransf;
        this.direction = direction;
        this.animationSpeed = animationSpeed;
    }
    /// <summary>
    /// Start the animation to show options view. If not animated, update visuals instantly.
    /// </summary>
    /// <param name="animated">Should it scale animate or directly update visuals?</param>
    /// <param name="completionBlock">A block to invoke when ended.</param>
    public void StartAnimateIn(bool animated, CallbackBlock completionBlock = null)
    {
        // Any completion block still pending is replaced without being invoked.
        animationCompletion = completionBlock;

        if (animated)
        {
            // The collapsed scale is set before activating, so the panel grows from collapsed
            // rather than showing at its old scale for a frame.
            if (!this.gameObject.activeSelf)
            {
                UpdateUIToInactive();
                this.gameObject.SetActive(true);
            }
            else
            {
                // Unity's StopCoroutine with a name only stops coroutines started with that name.
                // That is why both animations are started by string. Growth resumes from the
                // current scale.
                this.StopCoroutine("AnimateOutOptionsView");
            }
            this.StartCoroutine("AnimateInOptionsView");
        }
        else
        {
            UpdateUIToActive();
            this.gameObject.SetActive(true);

            UpdateActiveState();
        }
    }
    /// <summary>
    /// Start the animation to hide the options views. If not animated, update visuals instantly.
    /// </summary>
    /// <param name="animated">Should it scale animate or directly update visuals?</param>
    /// <param name="completionBlock">A block to invoke when ended.</param>
    public void StartAnimateOut(bool animated, CallbackBlock completionBlock = null)
    {
        this.StopCoroutine("AnimateInOptionsView");
        animationCompletion = completionBlock;

        // If the panel is already inactive, nothing animates. The state is refreshed and the
        // completion block runs at once.
        if (animated && this.gameObject.activeSelf)
        {
            this.StartCoroutine("AnimateOutOptionsView");
        }
        else if(!animated)
        {
            UpdateUIToInactive();
            this.gameObject.SetActive(false);

            UpdateActiveState();
        }
        else
        {
            UpdateActiveState();
            OnAnimationDone();
        }
    }
    
    private void UpdateUIToActive()
    {
        if (rTransf)
            rTransf.localScale = Vector3.one;
    }
    private void UpdateUIToInactive()
    {
        if (rTransf)
            rTransf.localScale = GetInactiveScaleForAnimation(direction);
    }
    private Vector3 GetInactiveScaleForAnimation(AnimationDirection animDir)
    {
        // Vertical keeps x and collapses y, and Horizontal does the opposite. Any other direction
        // collapses both.
        float x = animDir == AnimationDirection.Vertical ? 1 : 0;
        float y = animDir == AnimationDirection.Horizontal ? 1 : 0;

        return new Vector3(x, y, 1);
    }
    
    private void UpdateActiveState()
    {
        State = this.gameObject.activeSelf ? AnimatorState.ActiveState : AnimatorState.InactiveState;
    }
    private void OnAnimationDone()
    {
        // The block is cleared after invoking so it runs only once.
        animationCompletion?.Invoke();
        animationCompletion = null;
    }
    
    /// <summary>
    /// Animate method for showing the view's rect transform.
    /// </summary>
    private IEnumerator AnimateInOptionsView()
    {
        State = AnimatorState.IsAnimatingIn;

        if (rTransf)
        {
            float t = 0;
            Vector3 startScale = rTransf.localScale;
            
            // The loop ends only on an exact match. It ends because Vector3.Lerp clamps t at 1 and
            // then returns the target itself. At the default speed of 20, t passes 1 after 0.05 s
            // (about 3 frames at 60 fps). With Time.timeScale at zero, t never grows.
            while (Vector3.Distance(rTransf.localScale, Vector3.one) != 0)
            {
                Vector3 lerpResult = Vector3.Lerp(startScale, Vector3.one, t);
                rTransf.localScale = lerpResult;

                t += Time.deltaTime * animationSpeed;
                yield return null;
            }
        }

        UpdateActiveState();
        OnAnimationDone();
    }
    /// <summary>
    /// Animate method for hiding the view's rect transform.
    /// </summary>
    private IEnumerator AnimateOutOptionsView()
    {
        State = AnimatorState.IsAnimatingOut;

        if (rTransf)
        {
            float t = 0;
            Vector3 startScale = rTransf.localScale;
            Vector3 targetScale = GetInactiveScaleForAnimation(direction);

            while (Vector3.Distance(rTransf.localScale, targetScale) != 0)
            {
                Vector3 lerpResult = Vector3.Lerp(startScale, targetScale, t);
                rTransf.localScale = lerpResult;

                t += Time.deltaTime * animationSpeed;
                yield return null;
            }
        }

        // Deactivating before UpdateActiveState makes the state end as InactiveState.
        this.gameObject.SetActive(false);

        UpdateActiveState();
        OnAnimationDone();
    }
}
