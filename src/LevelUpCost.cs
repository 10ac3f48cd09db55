/*
 * Costs per level; CustomerManager returns int.MaxValue for levels beyond this array.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Canvas/LevelUpCost", order = 1)]
public class LevelUpCost : ScriptableObject
{
   public int[] cost;
}
