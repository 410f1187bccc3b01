/// <summary>
/// Kind of in-game notification.
/// </summary>
public enum NotificationType { Roaming, Tutorial, Connection, AgentCollected, ScoreIncrease, LESpawned, LECollected, MissionAssigned, MissionCompleted }
