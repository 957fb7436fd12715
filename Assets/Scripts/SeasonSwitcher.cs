// The season the game is dressed for; winter brings the Christmas scenery and no leaf boat.
public static class SeasonSwitcher
{
	public enum Season { Summer, Winter }

	/// <summary>
	/// This is static, so the choice survives scene loads. It defaults to summer.
	/// </summary>
	public static Season selectedSeason = Season.Summer;
}
