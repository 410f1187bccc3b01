namespace GarleTro.Notification
{
    /// <summary>
    /// States a notification steps through, in this order; Destroyed must stay last.
    /// </summary>
    public enum NotificationStatus
    {
        Initialized = 0,
        Active = 1,
        BeingDestroyed = 2,
        Destroyed = 3
    }
}
