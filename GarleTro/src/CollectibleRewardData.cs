using UnityEngine;

/// <summary>
/// The reward a collectible globe holds: its event type and the amounts its event gives.
/// </summary>
public class CollectibleRewardData : MonoBehaviour
{
    public int eventType;
    public int minAmount;
    public int maxAmount;
    public int rewardPoints;

    public void SetupCollectible(int event_coll_type, int min_amount, int max_amount, int reward_points)
    {
        eventType = event_coll_type;
        minAmount = min_amount;
        maxAmount = max_amount;
        rewardPoints = reward_points;
    }
}
