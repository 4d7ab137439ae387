/*
 * Theme track keys numbered 0 to 5, with None set to -1.
 */
namespace sound
{
	public enum ThemeSoundKey
	{
		None = -1,
		ThemeA = 0,
		ThemeB = 1,
		ThemeC = 2,
		ThemeD = 3,
		ThemeE = 4,
		ThemeF = 5
	}
}
