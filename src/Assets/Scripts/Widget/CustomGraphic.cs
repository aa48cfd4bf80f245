/*
 * Drives the look of a set of UI Graphics from a state of Disabled, Normal, Hovered or Selected.
 * Each state names which behaviours apply (color, sprite, scale), and each behaviour has one value
 * per state. UpdateButtonState records the previous state and refreshes every target; behaviours
 * used by the previous state but not the current one are reset to their Normal values. The
 * OnCustom entry points ignore input while Disabled. Click toggles Selected only when
 * autoHandleState is set, and hover never overrides Selected.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;

public class CustomGraphic : MonoBehaviour {

    public GraphicState state = GraphicState.Normal;
    public Graphic [] targetGraphics;
    public bool autoHandleState;

    /// <summary>
    /// Each defaults to one element holding GraphicStateBehaviour's default value.
    /// </summary>
    public GraphicStateBehaviour [] disabledBehaviour = new GraphicStateBehaviour [1];
    public GraphicStateBehaviour [] normalBehaviour = new GraphicStateBehaviour [1];
    public GraphicStateBehaviour [] hoveredBehaviour = new GraphicStateBehaviour [1];
    public GraphicStateBehaviour [] selectedBehaviour = new GraphicStateBehaviour [1];

    public Color disabledColor = Color.white;
    public Color normalColor = Color.white;
    public Color hoveredColor = Color.white;
    public Color selectedColor = Color.white;

    public Sprite disabledSprite;
    public Sprite normalSprite;
    public Sprite hoveredSprite;
    public Sprite selectedSprite;

    public Vector3 baseScale = Vector3.one;
    public float disabledScaleFactor = 1f;
    public float normalScaleFactor = 1f;
    public float hoveredScaleFactor = 1f;
    public float selectedScaleFactor = 1f;

    /// <summary>
    /// Starts at GraphicState's default value and is read by RefreshGraphic to undo behaviours the
    /// new state lacks.
    /// </summary>
    protected GraphicState previousState;
    /// <summary>
    /// Remembers each Text's first font size so that scaling always starts from it. Example: size
    /// 20 with a hovered factor of 1.2 gives 24, and a Normal factor of 1 brings it back to 20
    /// instead of compounding.
    /// </summary>
    Dictionary<Graphic, int> baseFontSizes = new Dictionary<Graphic, int> ();

    // UNITY 

    void Start()
    {
        // Applies the inspector's initial state; previousState still holds its default here.
        RefreshUI ();
    }

    #region Setup/Refresh UI
    public virtual void UpdateButtonState(GraphicState newState)
    {
        // Also set when newState equals the current state, in which case no behaviour is reset.
        previousState = state;
        this.state = newState;
        RefreshUI ();
    }

    public bool IsSelected {
        get {
            return this.state == GraphicState.Selected;
        }
    }

    void Hover()
    {
        // Disabled and Selected are not replaced by hover or unhover.
        if (this.state == GraphicState.Disabled || this.state == GraphicState.Selected)
        {
            return;
        }
        UpdateButtonState (GraphicState.Hovered);
    }
    void Unhover()
    {
        if (this.state == GraphicState.Disabled || this.state == GraphicState.Selected)
        {
            return;
        }
        UpdateButtonState (GraphicState.Normal);
    }

    void RefreshUI()
    {
        // Every target is refreshed; targetGraphics must not be null.
        for (int i = 0; i < targetGraphics.Length; i++)
        {
            Graphic graphic = this.targetGraphics [i];
            RefreshGraphic (graphic, this.state, this.previousState);
        }
    }
    void RefreshGraphic(Graphic graphic, GraphicState currentState, GraphicState previousState)
    {
        // refresh behaviour that should be overriden, not defined for current state but for previous
        GraphicStateBehaviour [] currentBehaviour = GetBehaviourForState (this.state);
        // Except also removes duplicates. Example: Hovered uses Color and Scale while Normal uses
        // only Color, so going back to Normal first resets Scale with normalScaleFactor, then
        // applies normalColor.
        var otherBehaviour = GetBehaviourForState (previousState).Except(currentBehaviour);
        foreach (GraphicStateBehaviour behaviour in otherBehaviour)
        {
            RefreshBehaviour(graphic, GraphicState.Normal, behaviour);
        }

        // refresh behaviour defined for current state
        for (int i = 0; i < currentBehaviour.Length; i++)
        {
            GraphicStateBehaviour behaviour = currentBehaviour [i];
            RefreshBehaviour (graphic, this.state, behaviour);
        }
    }
    void RefreshBehaviour(Graphic graphic, GraphicState state, GraphicStateBehaviour behaviour)
    {
        switch (behaviour) {
        case GraphicStateBehaviour.ChangeColor:
            RefreshColor (graphic, state);
            break;
        case GraphicStateBehaviour.ChangeSprite:
            RefreshImage (graphic, state);
            break;
        case GraphicStateBehaviour.Scale:
            RefreshScale (graphic, state);
            break;
        default:
            break;
        }
    }

    void RefreshImage(Graphic graphic, GraphicState state)
    {
        // Sprites apply only to Image graphics. An unset sprite for the state is assigned as null.
        if (!(graphic is Image))
        {
            return;
        }
        
        Sprite sprite = GetSpriteForState(state);
        (graphic as Image).sprite = sprite;
    }

    void RefreshColor(Graphic graphic, GraphicState state)
    {
        Color color = GetColorForState (state);
        graphic.color = color;
    }

    void RefreshScale(Graphic graphic, GraphicState state)
    {
        // Text scales its font size, truncated to int; other graphics get baseScale times the
        // factor as localScale, replacing any other scale.
        float factor = GetScaleForState (state);
        if (graphic is Text)
        {
            if (!baseFontSizes.ContainsKey (graphic))
            {
                baseFontSizes [graphic] = (graphic as Text).fontSize;
            }
            (graphic as Text).fontSize = (int)(baseFontSizes [graphic] * factor);
        }
        else
        {
            graphic.GetComponent<RectTransform> ().localScale = this.baseScale * factor;
        }
    }
    #endregion
    #region State data retrieval
    GraphicStateBehaviour [] GetBehaviourForState(GraphicState state)
    {
        switch (state) {
        case GraphicState.Disabled:
            return this.disabledBehaviour;
        case GraphicState.Normal:
            return this.normalBehaviour;
        case GraphicState.Hovered:
            return this.hoveredBehaviour;
        case GraphicState.Selected:
            return this.selectedBehaviour;
        default:
            break;
        }
        // Unknown states yield one default behaviour.
        return new GraphicStateBehaviour[1];
    }
    Color GetColorForState(GraphicState state)
    {
        switch (state) {
        case GraphicState.Disabled:
            return this.disabledColor;
        case GraphicState.Normal:
            return this.normalColor;
        case GraphicState.Hovered:
            return this.hoveredColor;
        case GraphicState.Selected:
            return this.selectedColor;
        default:
            break;
        }
        return Color.white;
    }
    Sprite GetSpriteForState(GraphicState state)
    {
        switch (state) {
        case GraphicState.Disabled:
            return this.disabledSprite;
        case GraphicState.Normal:
            return this.normalSprite;
        case GraphicState.Hovered:
            return this.hoveredSprite;
        case GraphicState.Selected:
            return this.selectedSprite;
        default:
            break;
        }
        return null;
    }
    float GetScaleForState(GraphicState state)
    {
        switch (state) {
        case GraphicState.Disabled:
            return this.disabledScaleFactor;
        case GraphicState.Normal:
            return this.normalScaleFactor;
        case GraphicState.Hovered:
            return this.hoveredScaleFactor;
        case GraphicState.Selected:
            return this.selectedScaleFactor;
        default:
            break;
        }
        return 1f;
    }
    #endregion

    // IPointer interface 

    public void OnCustomClick ()
    {
        // do not handle if disabled state
        if (this.state == GraphicState.Disabled)
        {
            return;
        }

        // Without autoHandleState a click changes no state; with it, a click toggles between
        // Selected and Normal.
        if (autoHandleState)
        {
            if (this.IsSelected)
            {
                UpdateButtonState (GraphicState.Normal);
            }
            else
            {
                UpdateButtonState (GraphicState.Selected);
            }
        }
    }
    
    public void OnCustomHoverEnter ()
    {
        if (this.state == GraphicState.Disabled)
        {
            return;
        }
        
        this.Hover();
    }
    
    public void OnCustomHoverExit ()
    {
        if (this.state == GraphicState.Disabled)
        {
            return;
        }
        
        this.Unhover();
    }
}
