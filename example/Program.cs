/*
 * Runs CustomerManager from the console. It loads GameConfig and LevelUpCost from JSON files in a
 * data folder, puts them into the manager's non-public fields by reflection and invokes its
 * non-public Awake. It then reads standard input line by line until the input ends. Each line is a
 * drawing's guesses, published through GameEvents.SendDrawGuessEvent, or else the command "take"
 * or "level". Console handlers on ChangedOffer and ChangedEvaluation print the manager's
 * reactions, and the ChangedOffer handler also records whether the last offer was final so that
 * "take" can pick its dialog type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

/// <summary>
/// Plays the engine's part: loads the data assets, wakes CustomerManager, and feeds it drawings typed as
/// text, one a line ("name prob name prob ..."), or "take" and "level".
/// </summary>
public static class Program
{
    /// <summary>
    /// System.Text.Json reads only public properties unless IncludeFields is set, so this option
    /// lets public fields be filled from the JSON as well.
    /// </summary>
    private static readonly JsonSerializerOptions s_jsonOptions = new JsonSerializerOptions { IncludeFields = true };

    public static T LoadAsset<T>(string dataFolder)
    {
        // The file is named after the type's simple name, so LoadAsset<GameConfig>("data") reads
        // data/GameConfig.json, and File.ReadAllText throws if that file is absent.
        string json = File.ReadAllText(Path.Combine(dataFolder, typeof(T).Name + ".json"));
        return JsonSerializer.Deserialize<T>(json, s_jsonOptions);
    }

    /// <summary>
    /// Gives the manager its serialized fields and calls Awake, as the engine does on loading the scene.
    /// </summary>
    public static CustomerManager Wake(GameConfig gameConfiguration, LevelUpCost levelUpCost)
    {
        CustomerManager manager = new CustomerManager();
        // Both fields are set before Awake is invoked so that they are already in place when Awake
        // runs.
        SetField(manager, "m_gameConfiguration", gameConfiguration);
        SetField(manager, "m_levelUpCost", levelUpCost);
        Call(manager, "Awake");
        return manager;
    }

    public static void Destroy(CustomerManager manager)
    {
        Call(manager, "OnDestroy");
    }

    private static void SetField(CustomerManager manager, string field, object value)
    {
        // GetField returns null when no non-public instance field has exactly this name, and
        // SetValue then fails with a NullReferenceException.
        typeof(CustomerManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, value);
    }

    private static void Call(CustomerManager manager, string method)
    {
        // Invoke with null arguments needs a parameterless method, and any exception thrown inside
        // arrives wrapped in a TargetInvocationException.
        typeof(CustomerManager).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, null);
    }

    public static void Main(string[] args)
    {
        string dataFolder = args.Length > 0 ? args[0] : "data";
        CustomerManager manager = Wake(LoadAsset<GameConfig>(dataFolder), LoadAsset<LevelUpCost>(dataFolder));
        // The ChangedOffer handler captures and updates this flag, so the "take" branch sees
        // whether the most recent offer was final.
        bool lastOfferFinal = false;
        GameEvents.ChangedOffer += (offer, isFinal) =>
        {
            lastOfferFinal = isFinal;
            Console.WriteLine("Offer: " + offer + (isFinal ? " (final)" : ""));
        };
        GameEvents.ChangedEvaluation += (type, guess) => Console.WriteLine(type + ": " + manager.GetCustomerDialog(type, guess));

        Console.WriteLine("Type a drawing's guesses as \"name prob name prob ...\", or \"take\" or \"level\".");
        ShowCustomer(manager);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // A null separator array splits on white space, and RemoveEmptyEntries drops empty
            // pieces. A blank line therefore gives zero parts, ReadGuesses returns an empty list,
            // and that empty drawing is still sent.
            string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 1 && parts[0] == "take")
            {
                // A final offer is taken as PERFECT_TAKEN and any other offer as OFFER_TAKEN.
                CustomerManager.DIALOG_TYPE type = lastOfferFinal ? CustomerManager.DIALOG_TYPE.PERFECT_TAKEN : CustomerManager.DIALOG_TYPE.OFFER_TAKEN;
                // The offer and dialog are read before GetNextCustomer so that they belong to the
                // customer being left.
                Console.WriteLine(type + " for " + manager.GetOffer() + ": " + manager.GetCustomerDialog(type));
                lastOfferFinal = false;
                manager.GetNextCustomer();
                ShowCustomer(manager);
            }
            else if (parts.Length == 1 && parts[0] == "level")
            {
                // The printed cost is the one for the level before IncreaseLevel raises it.
                Console.WriteLine("Level up cost: " + manager.GetLevelUpCost(manager.CustomerLevel));
                manager.IncreaseLevel();
                Console.WriteLine("Customer level is now " + manager.CustomerLevel);
            }
            else
            {
                List<DrawingGuess> guesses = ReadGuesses(parts);
                if (guesses != null)
                {
                    GameEvents.SendDrawGuessEvent(guesses);
                }
            }
        }
        Destroy(manager);
    }

    private static List<DrawingGuess> ReadGuesses(string[] parts)
    {
        List<DrawingGuess> guesses = new List<DrawingGuess>();
        // Parts are read in name and probability pairs. For "cat 0.9 dog", "dog" has no partner,
        // so the whole line is dropped and nothing is sent.
        for (int i = 0; i < parts.Length; i += 2)
        {
            float prob = 0;
            // InvariantCulture makes "0.5" parse with a dot whatever the system culture, and
            // NumberStyles.Float also accepts forms such as "5e-1". The value is not checked
            // against the 0 to 1 range.
            if (i + 1 >= parts.Length || !float.TryParse(parts[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out prob))
            {
                Console.WriteLine("No probability for \"" + parts[i] + "\"; line skipped.");
                return null;
            }
            guesses.Add(new DrawingGuess { name = parts[i], prob = prob });
        }
        return guesses;
    }

    private static void ShowCustomer(CustomerManager manager)
    {
        Console.WriteLine("Customer of level " + manager.GetCurrentCustomer().level + " asks for \"" + manager.GetCurrentRequest()
            + "\", max offer " + manager.GetMaxOffer() + ": " + manager.GetCustomerDialog(CustomerManager.DIALOG_TYPE.REQUEST));
    }
}
