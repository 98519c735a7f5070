namespace Core.Controls
{
    /// <summary>
    /// Which input a ControlsController reads: the left mouse button or the touches.
    /// </summary>
    public enum Control
    {
        CONTROL_MOUSE,
        CONTROL_TOUCH
    }
}
