/// <summary>
/// Passed to DpadDown as an int: Up 0, Down 1, Left 2, Right 3.
/// </summary>
public enum Direct
{
	Up,
	Down,
	Left,
	Right
}
