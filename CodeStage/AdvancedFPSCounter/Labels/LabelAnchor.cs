namespace CodeStage.AdvancedFPSCounter.Labels
{
	/// <summary>
	/// Available anchors of counter labels.
	/// </summary>
	public enum LabelAnchor : byte
	{
		/// <summary>
		/// Upper left of the screen.
		/// </summary>
		UpperLeft,

		/// <summary>
		/// Upper right of the screen.
		/// </summary>
		UpperRight,

		/// <summary>
		/// Lower left of the screen.
		/// </summary>
		LowerLeft,

		/// <summary>
		/// Lower right of the screen.
		/// </summary>
		LowerRight,

		/// <summary>
		/// Upper center of the screen.
		/// </summary>
		UpperCenter,

		/// <summary>
		/// Lower center of the screen.
		/// </summary>
		LowerCenter
	}
}
