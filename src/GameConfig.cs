/*
 * Customers plus request levels; levels[n] serves customers whose level is n plus one.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Canvas/GameConfig", order = 1)]
public class GameConfig : ScriptableObject
{
    public CustomerData[] customers;
    public RequestLevel[] levels;
}
