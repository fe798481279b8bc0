/// <summary>
/// Difficulty level of the options (OriginalGameOptions.Difficulty, 0 to 2). GameScore reads the
/// "Facil" score fields for NORMAL, "Normal" for HARD and "Dificil" for VERY_HARD, so the levels
/// follow Dificultad.ND_FACIL, ND_NORMAL and ND_DIFICIL.
/// </summary>
public enum GameDifficulty
{
	NORMAL = 0,
	HARD = 1,
	VERY_HARD = 2
}
