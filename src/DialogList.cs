/*
 * Customer dialog lines per reply type; lines may hold {0} for the request and {1} for another
 * guess.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Canvas/Dialog", order = 1)]
public class DialogList : ScriptableObject
{
    public string[] request;
    public string[] notTopGuess;
    public string[] notGoodEnough;
    public string[] moreStrikesNeeded;
    public string[] success;
    public string[] offerTaken;
    public string[] perfectTaken;
}
