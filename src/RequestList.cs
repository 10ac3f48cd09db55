/*
 * Candidate request words; one is picked uniformly once its list wins the weighted draw.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Canvas/RequestList", order = 1)]
public class RequestList : ScriptableObject
{
  public string[] words;
}
