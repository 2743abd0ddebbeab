/// <summary>
/// Holds the direction enum that rows and platforms use to move and face.
/// </summary>
public class TurtleTroubleCommon {

	public enum MovementDirection 
	{
		UP = 0,
		DOWN = 1,
		LEFT = 2,
		RIGHT = 3,
		NONE = 4
	}
}
