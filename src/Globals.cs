/// <summary>
/// State shared by the scripts: the phase, the game mode and the scores and stats of the game.
/// </summary>
public static class Globals
{
    public static bool isMobile = false;
    public static Phase phase = Phase.MainMenu;
    public static string gameMode = string.Empty;

    public static int homeScore = 0;
    public static int playerScore = 0;
    public static int bestScore = 0;

    // Combo and stats of the current game
    public static int lastComboBallID = 0;
    public static int currentComboSize = 0;
    public static int totalComboSize = 0;
    public static int longestCombo = 0;
    public static int swishCount = 0;
    public static float rimshotDuration = 0f;
    public static int impactsCount = 0;

    // Pass the headset multiplayer
    public static int numberOfPlayers = 0;
    public static int[] multiplayerScores = new int[10];
    public static int currentPlayerNumber = 0;
    public static int multiplayerRelaunchTimes = 0;
}
