namespace SelreLix.Util
{
	public static class ProgressBar
	{
		/// <summary>Moves the bar on by step, never past its Maximum.</summary>
		public static void UpdateProgressBar(System.Windows.Forms.ProgressBar bar, int step)
		{
			bar.Value = System.Math.Min(bar.Maximum, bar.Value + step);
		}
	}
}
