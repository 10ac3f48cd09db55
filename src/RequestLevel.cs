/*
 * A level's reward range, inclusive at both ends, and the weighted word lists from which requests
 * are drawn.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Canvas/RequestLevel", order = 1)]
public class RequestLevel : ScriptableObject
{
   public int minReward;
   public int maxReward;
   
   public WordWeight[] levelWords;
}

[System.Serializable]
public struct WordWeight
{
   public RequestList list;
   public float weight;
}
