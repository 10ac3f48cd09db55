/*
 * Per-customer asset holding portrait sprites, level, dialog sets, and how strict the customer is
 * and how many strikes it needs.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "Canvas/Customer", order = 1)]
public class CustomerData : ScriptableObject
{
	public Sprite notTopGuess;
	public Sprite notGoodEnough;
    public Sprite moreStrikesImage;
	public Sprite successImage;
    public Sprite thinkingImage;
	public Sprite initialImage;
	public Sprite offerTakenImage;
	public Sprite perfectTakenImage;

    public int level;

    public DialogList[] dialogOptions;

    /// <summary>
    /// A percentage; CustomerManager divides it by 100 and compares the result to the guess
    /// probability.
    /// </summary>
    public float stricness;

    public int nStrikes;
}
