namespace AnimationOrTween
{
    /// <summary>
    /// The sign carries the meaning: -1 reverse, 0 toggle, 1 forward.
    /// </summary>
    public enum Direction
    {
        Reverse = -1,

        /// <summary>
        /// Toggle the animation and callbacks between forward and reverse.
        /// </summary>

        Toggle = 0,

        /// <summary>
        /// Always play in the forward direction.
        /// </summary>

        Forward = 1,
    }

    /// <summary>
    /// The sign names the direction after which the object is disabled: -1 after reverse, 1 after
    /// forward.
    /// </summary>
    public enum DisableCondition
    {
        DisableAfterReverse = -1,

        /// <summary>
        /// Animation will remain enabled after the playback is complete.
        /// </summary>

        DoNotDisable = 0,

        DisableAfterForward = 1,
    }

    public enum EnableCondition
    {
        /// <summary>
        /// Nothing will be done.
        /// </summary>

        DoNothing = 0,
        
        /// <summary>
        /// Enable the object first, then start playback.
        /// </summary>
        EnableThenPlay = 1,
    }

    /// <summary>
    /// There are no explicit values, so declaration order sets each trigger's number. Add new
    /// triggers only at the end, so stored values keep their meaning.
    /// </summary>
    public enum Trigger
    {
        OnClick,

        /// <summary>
        /// Play forward when the mouse hovers over the collider.
        /// Play in reverse when the mouse hovers away from the collider.
        /// </summary>

        OnHover,

        /// <summary>
        /// Play forward when the mouse is pressed down while over the collider.
        /// Play in reverse when the mouse comes back up.
        /// </summary>

        OnPress,

        /// <summary>
        /// Play forward when the mouse hovers over the collider.
        /// </summary>

        OnHoverTrue,

        /// <summary>
        /// Play forward when the mouse hovers away from the collider.
        /// </summary>

        OnHoverFalse,

        /// <summary>
        /// Play forward when the mouse is pressed down while over the collider.
        /// </summary>

        OnPressTrue,

        /// <summary>
        /// Play forward when the mouse comes back up after having being pressed.
        /// </summary>

        OnPressFalse,

        OnActivate,

        OnActivateTrue,

        OnActivateFalse,
        
        OnDoubleClick,

        /// <summary>
        /// Play forward when the collider gets selected.
        /// Play in reverse when the collider gets deselected.
        /// </summary>

        OnSelect,

        /// <summary>
        /// Play forward when the collider gets selected.
        /// </summary>

        OnSelectTrue,

        /// <summary>
        /// Play forward when the collider gets deselected.
        /// </summary>

        OnSelectFalse,
    }
}
