/// <summary>
/// Holds a single global flag, usingSlider, in a static field.
/// </summary>
public class GameState
{
	public static bool usingSlider;
}
