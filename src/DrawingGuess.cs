/// <summary>
/// One guess of the drawing recogniser: a word and its probability (0-1).
/// </summary>
public class DrawingGuess
{
    public string name;
    public float prob;
}
