namespace SnakeBalls
{
	/// <summary>
	/// How the ball images of a snake are turned (chosen by the skin).
	/// </summary>
	public enum ESnakeOrientationMode
	{
		/// <summary>Each ball image points along the snake, towards the ball ahead of it.</summary>
		FollowTangent,
		/// <summary>Ball images stay upright.</summary>
		Upright
	}
}
