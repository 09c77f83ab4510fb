public enum ParamError
{
	Ignore,
	DebugError
}
