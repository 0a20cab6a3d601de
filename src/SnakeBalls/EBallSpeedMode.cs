namespace SnakeBalls
{
	/// <summary>
	/// How a snake's forward speed behaves over a run (chosen by the skin).
	/// </summary>
	public enum EBallSpeedMode
	{
		/// <summary>BallMovementManager.verticalSpeed all run long.</summary>
		Constant,
		/// <summary>Speeds up with the distance traveled, up to BallMovementManager.verticalSpeedMax.</summary>
		Accelerate
	}
}
