/// <summary>
/// Idle plus five directions: left, right, up and both upward diagonals.
/// </summary>
public enum MovementDirection
{
	IDLE,
	LEFT,
	RIGHT,
	UP,
	LEFT_UP,
	RIGHT_UP
}
