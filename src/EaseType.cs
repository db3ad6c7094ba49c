/// <summary>
/// Lists four easing choices: None, In, Out and InOut.
/// </summary>
public enum EaseType
{
	None,
	In,
	Out,
	InOut
}
