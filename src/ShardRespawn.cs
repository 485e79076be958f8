/*
 * Hides child 0 when the shard is taken and shows it again once a countdown, drawn at random
 * between TimeRange.x and TimeRange.y, has been ticked down to zero by the player through
 * TimeUpdate.
 */
using UnityEngine;

public class ShardRespawn : MonoBehaviour
{

    public Vector2 TimeRange;
    public float TimeToRespawn;


    // Start is called before the first frame update
    void Start()
    {
        TimeToRespawn = Random.Range(TimeRange.x, TimeRange.y);
    }

    public void TimeUpdate( float value)
    {
        TimeToRespawn -= value;
        if(TimeToRespawn <= 0.0f)
        {
            transform.GetChild(0).gameObject.SetActive(true);
        }
    }

    public void ShardWasGoten()
    {
        transform.GetChild(0).gameObject.SetActive(false);
        TimeToRespawn = Random.Range(TimeRange.x, TimeRange.y);
    }
}
