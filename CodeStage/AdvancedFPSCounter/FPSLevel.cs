namespace CodeStage.AdvancedFPSCounter
{
	/// <summary>
	/// Available FPS operation levels.
	/// </summary>
	public enum FPSLevel : byte
	{
		/// <summary>
		/// FPS is normal.
		/// </summary>
		Normal,

		/// <summary>
		/// FPS is low.
		/// </summary>
		Warning,

		/// <summary>
		/// FPS is critically low.
		/// </summary>
		Critical
	}
}
