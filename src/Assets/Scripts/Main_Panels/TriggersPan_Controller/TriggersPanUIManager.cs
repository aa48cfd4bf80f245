/*
 * Two-trigger settings panel view: Load stores the value range, configures the left and right
 * settings handlers with their active zones, redraws both feedback gauges and chooses which
 * trigger is selected. Gauge fills and zones are expressed as fractions of range.y, so Load must
 * run before RefreshGaugePress or the zone refreshes, because until then range is zero.
 * GetActiveTriggerActiveZone reports the zone of whichever handler is selected.
 */
using UnityEngine;

public class TriggersPanUIManager : BaseUIManager
{
    public TriggerSettingsHandler leftTriggerHandler;
    public TriggerSettingsHandler rightTriggerHandler;

    public TriggerFeedbackHandler leftTriggerFeedback;
    public TriggerFeedbackHandler rightTriggerFeedback;

    /// <summary>
    /// Value range from the last Load; x is passed to the handlers as the minimum, and only y is
    /// used to normalize gauge values.
    /// </summary>
    private Vector2 range;

    #region Utils

        public void Load(Vector2 range, Vector2 leftTriggerActiveZone, Vector2 rightTriggerActiveZone, int minimumSelection, bool resetToDefaultSelection)
        {
            // Read before the handlers are set up, so that a left selection from the previous load
            // is kept.
            bool wasCurrentlySelected = leftTriggerHandler.IsSelected;
            this.range = range;

            leftTriggerHandler.Setup(range.x, range.y, leftTriggerActiveZone.x, leftTriggerActiveZone.y, minimumSelection);
            rightTriggerHandler.Setup(range.x, range.y, rightTriggerActiveZone.x, rightTriggerActiveZone.y, minimumSelection);

            RefreshLeftGaugeActiveZone(leftTriggerActiveZone.x, leftTriggerActiveZone.y);
            RefreshRightGaugeActiveZone(rightTriggerActiveZone.x, rightTriggerActiveZone.y);

            // Reset selection states
            if (resetToDefaultSelection || wasCurrentlySelected)
            {
                leftTriggerHandler.Select();
            }
            else
            {
                rightTriggerHandler.Select();
            }

            leftTriggerFeedback.PrepareForDisplay();
            rightTriggerFeedback.PrepareForDisplay();
        }

        public void GetActiveTriggerActiveZone(out Vector2 activeZone, out bool leftIsActive)
        {
            leftIsActive = leftTriggerHandler.IsSelected;

            activeZone = leftIsActive ? leftTriggerHandler.ActiveZone : rightTriggerHandler.ActiveZone;
        }

        public void RefreshGaugePress(float leftTrigger, float rightTrigger)
        {
            // Divides by the upper bound only; with range (0, 255), a press of 51 gives 0.2.
            float normalizedLeftTriggerPress = leftTrigger / this.range.y;
            float normalizedRightTriggerPress = rightTrigger / this.range.y;

            leftTriggerFeedback.RefreshFeedbackPress(normalizedLeftTriggerPress);
            rightTriggerFeedback.RefreshFeedbackPress(normalizedRightTriggerPress);
        }

        public void RefreshLeftGaugeActiveZone(float lower, float upper)
        {
            RefreshGaugeActiveZone(leftTriggerFeedback, lower, upper);
        }

        public void RefreshRightGaugeActiveZone(float lower, float upper)
        {
            RefreshGaugeActiveZone(rightTriggerFeedback, lower, upper);
        }

        private void RefreshGaugeActiveZone(TriggerFeedbackHandler feedbackHandler, float lower, float upper)
        {
            // Same scaling as presses: with range.y of 100, a zone of 20..80 becomes 0.2..0.8.
            float normalizedLowerAngle = lower / this.range.y;
            float normalizedUpperAngle = upper / this.range.y;
            feedbackHandler.RefreshActiveZone(normalizedLowerAngle, normalizedUpperAngle);
        }

    #endregion
}
