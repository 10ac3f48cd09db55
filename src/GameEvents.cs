/*
 * Static events connect whatever sends a drawing's guesses to CustomerManager and the display.
 * Each Send method raises its event with ?.Invoke, so sending while nothing is subscribed does
 * nothing. Handlers run synchronously on the caller's thread, in the order they subscribed.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Events between the drawing recogniser, CustomerManager and the screen.
/// </summary>
public static class GameEvents
{
    public static event Action<List<DrawingGuess>> DrawGuess;
    public static event Action<int, bool> ChangedOffer;
    public static event Action<CustomerManager.DIALOG_TYPE, string> ChangedEvaluation;

    public static void SendDrawGuessEvent(List<DrawingGuess> guesses)
    {
        DrawGuess?.Invoke(guesses);
    }

    public static void SendChangedOfferEvent(int offer, bool isFinal)
    {
        ChangedOffer?.Invoke(offer, isFinal);
    }

    public static void SendChangedEvaluationEvent(CustomerManager.DIALOG_TYPE type, string guess)
    {
        ChangedEvaluation?.Invoke(type, guess);
    }
}
