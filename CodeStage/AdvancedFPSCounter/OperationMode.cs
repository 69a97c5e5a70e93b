namespace CodeStage.AdvancedFPSCounter
{
	/// <summary>
	/// Possible ways of running the counter.
	/// </summary>
	public enum OperationMode : byte
	{
		/// <summary>
		/// Completely turns off the counter.
		/// </summary>
		Disabled,

		/// <summary>
		/// Runs in background without showing any visual elements.
		/// </summary>
		Background,

		/// <summary>
		/// Shows UI elements.
		/// </summary>
		Normal,
	}
}
