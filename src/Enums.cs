public enum Phase
{
    MainMenu,
    MultiplayerMenu,
    PlayerChange,
    WarmUp,
    Playing,
    WaitingForLastBall,
    ScoreDisplay,
    ContinueMultiplayer,
    AnnounceWinner,
    AchievementDisplay,
    Paused,
    Away
}

/// <summary>
/// An unset ball type is Error.
/// </summary>
public enum BallType
{
    Error,
    Standard,
    Golden,
    Bowling,
    Rugby
}

/// <summary>
/// An unset launcher platform is None.
/// </summary>
public enum Platform
{
    None,
    Mobile,
    Console
}

public enum RequestStatus
{
    NotSent,
    WaitingForReply,
    Succeeded,
    Failed
}
