/// <summary>
/// Created on 2019-02-11
/// 
/// Control of background option panel
/// </summary>

using System.Collections;
using UnityEngine;
using System;

/// <summary>
/// Fades the parent canvas group to 0.2 while a theme is previewed and back to 1 when the preview
/// ends, either animated or at once.
/// </summary>
public class BackgroundOptionsPanelUIManager : MonoBehaviour {
        public CanvasGroup parentCanvasGroup;

        float animationTime = 0.3f;
        float animationInDelay = 0.3f;
        float animationOutDelay = 0.3f;

        const float kDefaultCanvasAlpha = 1f;
        const float kThemePreviewCanvasAlpha = 0.2f;

        bool show;
        /// <summary>
        /// There is only one pending callback. A new preview call replaces it and stops the running
        /// coroutine, so the callback it replaced never runs; for example, an end-preview revert is
        /// dropped if a start-preview arrives during its fade.
        /// </summary>
        Action onCompletion;

        #region Public API

        public void OnStartPreview(bool animated = true, Action completion = null) {
                PerformPreview(show: true, animated, completion);
        }

        public void OnEndPreview(bool animated = true, Action completion = null) {
                PerformPreview(show: false, animated, completion);
        }

        void PerformPreview(bool show, bool animated, Action completion) {
                onCompletion = completion;
                if (animated) {
                        AnimateTransparency(show);
                } else {
                        SetTransparency(show);
                }
        }

        #endregion

        #region Utils

        void AnimateTransparency(bool show) {
                this.show = show;

                // Stopping by name only stops coroutines that were started by name. Starting and
                // stopping them the same way keeps at most one animation running.
                StopCoroutine("AnimateAlpha");
                StartCoroutine("AnimateAlpha");
        }

        /// <summary>
        /// The running animation is stopped first so it cannot overwrite this alpha later. The
        /// completion then runs in the same call.
        /// </summary>
        void SetTransparency(bool show) {
                StopCoroutine("AnimateAlpha");

                this.show = show;
                float targetValue = show ? kThemePreviewCanvasAlpha : kDefaultCanvasAlpha;
                parentCanvasGroup.alpha = targetValue;

                if (onCompletion != null) {
                        onCompletion();
                }
        }

        /// <summary>
        /// Waits 0.3 s, then lerps from the current alpha over 0.3 s. For example, going from 1 to
        /// 0.2, the alpha at t = 0.15 is 0.6.
        /// </summary>
        IEnumerator AnimateAlpha() {
                // Wait some time before firing animation
                float t = 0;
                float targetDelay = show ? animationInDelay : animationOutDelay;

                while (t < targetDelay) {
                        t += Time.deltaTime;
                        yield return null;
                }

                // Animate fading
                float startAlpha = parentCanvasGroup.alpha;
                float targetAlpha = show ? kThemePreviewCanvasAlpha : kDefaultCanvasAlpha;

                t = 0;
                while (t < animationTime) {
                        parentCanvasGroup.alpha = Mathf.Lerp(startAlpha, targetAlpha, t / animationTime);
                        t += Time.deltaTime;
                        yield return null;
                }

                // The last lerp step has t below animationTime, so the alpha is set to the exact
                // target here.
                parentCanvasGroup.alpha = targetAlpha;

                if (onCompletion != null) {
                        onCompletion();
                }
        }

        #endregion
}
