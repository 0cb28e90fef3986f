/// @cond
// Backwards compatibility code for when GazeInputModule was renamed to GvrPointerInputModule.
[System.Obsolete("GazeInputModule is deprecated. Use GvrPointerInputModule instead.")]
public class GazeInputModule : GvrPointerInputModule { }
/// @endcond
