/// <summary>
/// How SceneParameters.ParamValue reacts when a named parameter is missing.
/// </summary>
public enum ParamError
{
	DebugError
}
