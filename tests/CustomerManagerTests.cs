/*
 * xUnit tests drive CustomerManager the same way Program does. Each test saves a level to
 * PlayerPrefs, wakes a manager through Program.Wake, and sends drawings through GameEvents. It
 * then asserts on the last offer and evaluation, which the handlers subscribed in the constructor
 * capture. xUnit creates a new instance for each test and calls Dispose afterwards, which destroys
 * the last manager and unsubscribes, so handlers from earlier tests do not pile up. Some tests
 * load the JSON assets, and others build a one-customer config in code.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using DIALOG_TYPE = CustomerManager.DIALOG_TYPE;

/// <summary>
/// One class, as the tests share CustomerManager.Instance, the events and PlayerPrefs.
/// </summary>
public class CustomerManagerTests : IDisposable
{
    /// <summary>
    /// AppContext.BaseDirectory is the folder of the test binary, so the data files must sit beside
    /// it.
    /// </summary>
    private static readonly string s_data = Path.Combine(AppContext.BaseDirectory, "data");

    private CustomerManager m_manager;
    /// <summary>
    /// These fields are overwritten by every event, so assertions see only the latest offer and
    /// evaluation.
    /// </summary>
    private int m_offer;
    private bool m_isFinal;
    private DIALOG_TYPE m_type;
    private string m_guess;

    public CustomerManagerTests()
    {
        GameEvents.ChangedOffer += OnChangedOffer;
        GameEvents.ChangedEvaluation += OnChangedEvaluation;
    }

    public void Dispose()
    {
        Program.Destroy(m_manager);
        GameEvents.ChangedOffer -= OnChangedOffer;
        GameEvents.ChangedEvaluation -= OnChangedEvaluation;
    }

    private void OnChangedOffer(int offer, bool isFinal)
    {
        m_offer = offer;
        m_isFinal = isFinal;
    }

    private void OnChangedEvaluation(DIALOG_TYPE type, string guess)
    {
        m_type = type;
        m_guess = guess;
    }

    /// <summary>
    /// One level-1 customer of strictness 60 and two strikes asking for the word, with a max offer of 100
    /// and no dialog lines.
    /// </summary>
    private static GameConfig Config(string word)
    {
        CustomerData customer = new CustomerData { level = 1, stricness = 60, nStrikes = 2, dialogOptions = new[] { new DialogList() } };
        RequestLevel level = new RequestLevel { minReward = 100, maxReward = 100, levelWords = new[] { new WordWeight { list = new RequestList { words = new[] { word } }, weight = 1 } } };
        return new GameConfig { customers = new[] { customer }, levels = new[] { level } };
    }

    private static void Draw(params (string name, float prob)[] guesses)
    {
        GameEvents.SendDrawGuessEvent(guesses.Select(g => new DrawingGuess { name = g.name, prob = g.prob }).ToList());
    }

    /// <summary>
    /// The previous manager is destroyed first. The saved level is written before Wake so that the
    /// new manager starts from it.
    /// </summary>
    private CustomerManager Start(int savedLevel, GameConfig gameConfiguration, LevelUpCost levelUpCost)
    {
        if (m_manager != null)
        {
            Program.Destroy(m_manager);
        }
        // PlayerPrefs persists to a file in the working folder, so this value outlives the test
        // and each Start overwrites it.
        PlayerPrefs.SetInt("CustomerLevel", savedLevel);
        m_manager = Program.Wake(gameConfiguration, levelUpCost);
        return m_manager;
    }

    [Fact]
    public void StartsWithACustomerOfTheSavedLevel()
    {
        GameConfig config = Program.LoadAsset<GameConfig>(s_data);
        CustomerManager manager = Start(1, config, Program.LoadAsset<LevelUpCost>(s_data));

        // With saved level 1, the test expects levels[1] and a customer of level 2.
        RequestLevel level = config.levels[1];
        Assert.Equal(2, manager.GetCurrentCustomer().level);
        Assert.Contains(manager.GetCurrentRequest(), level.levelWords.SelectMany(ww => ww.list.words));
        Assert.InRange(manager.GetMaxOffer(), level.minReward, level.maxReward);
    }

    [Fact]
    public void RequestInOtherCaseIsMatchedAndNotNamedAsTheOtherGuess()
    {
        Start(0, Config("Apple"), new LevelUpCost());
        // The request "Apple" is expected to match the guess "apple" regardless of case, and the
        // dialog names "cat" as the other guess.
        Draw(("apple", 0.3f), ("cat", 0.2f));

        Assert.Equal(DIALOG_TYPE.NOT_GOOD_ENOUGH, m_type);
        Assert.Equal("cat", m_guess);
    }

    [Fact]
    public void JudgesADrawingByTheRequestsProbabilityAndTheStrikes()
    {
        Start(0, Config("apple"), new LevelUpCost());

        // The request is absent here, so "cat" is the top guess and the test expects an offer in
        // the lowest quarter, 1 to 24.
        Draw(("dog", 0.5f), ("cat", 0.9f));
        Assert.Equal(DIALOG_TYPE.NOT_TOP_GUESS, m_type);
        Assert.Equal("cat", m_guess);
        Assert.InRange(m_offer, 1, 24);

        // The probabilities 0.59 and 0.6 sit on either side of the strictness of 60. This shows
        // that exactly 0.6 counts as meeting it, earning a first strike with an offer of 50 to 74
        // that is not final.
        Draw(("apple", 0.59f));
        Assert.Equal(DIALOG_TYPE.NOT_GOOD_ENOUGH, m_type);
        Assert.InRange(m_offer, 25, 49);

        Draw(("apple", 0.6f));
        Assert.Equal(DIALOG_TYPE.MORE_STRIKES_NEEDED, m_type);
        Assert.InRange(m_offer, 50, 74);
        Assert.False(m_isFinal);

        // The test expects this next drawing to give SUCCESS, the full max offer of 100, and a
        // final offer.
        Draw(("apple", 0.1f));
        Assert.Equal(DIALOG_TYPE.SUCCESS, m_type);
        Assert.Equal(100, m_offer);
        Assert.True(m_isFinal);
    }

    [Fact]
    public void LinesTakeAnBeforeVowelsAndAreNotFoundWhenMissing()
    {
        GameConfig config = Config("apple");
        // {0} is filled with the request and {1} with the guess. The expected text shows "a"
        // becoming "an" before a vowel and each word wrapped in bold color tags.
        config.customers[0].dialogOptions[0].notTopGuess = new[] { "Not a {0}, a {1}." };
        config.customers[0].dialogOptions[0].success = new string[0];
        CustomerManager manager = Start(0, config, new LevelUpCost());

        Assert.Equal("Not an <b><color=#98FB98>apple</color></b>, an <b><color=#F08080>egg</color></b>.", manager.GetCustomerDialog(DIALOG_TYPE.NOT_TOP_GUESS, "egg"));
        // An empty line list is expected to give "NOT FOUND".
        Assert.Equal("NOT FOUND", manager.GetCustomerDialog(DIALOG_TYPE.SUCCESS));
    }

    [Fact]
    public void NextCustomerClearsStrikesAndHighLevelsFallBackToTheHighestFilled()
    {
        CustomerManager manager = Start(0, Config("apple"), new LevelUpCost());
        Draw(("apple", 0.9f));
        manager.GetNextCustomer();
        Draw(("apple", 0.9f));
        // A strike does not carry over to the next customer, so the same good drawing again yields
        // MORE_STRIKES_NEEDED.
        Assert.Equal(DIALOG_TYPE.MORE_STRIKES_NEEDED, m_type);

        // Saved level 5 goes past the data's levels, and the test expects a level-2 customer
        // instead.
        manager = Start(5, Program.LoadAsset<GameConfig>(s_data), Program.LoadAsset<LevelUpCost>(s_data));
        Assert.Equal(2, manager.GetCurrentCustomer().level);
    }

    [Fact]
    public void LevelUpCostsTheTablesPriceAndTheRaisedLevelIsKept()
    {
        GameConfig config = Config("apple");
        LevelUpCost levelUpCost = new LevelUpCost { cost = new[] { 100, 250 } };
        CustomerManager manager = Start(1, config, levelUpCost);
        // Level 1 costs cost[1], which is 250, and level 2, beyond the table, costs int.MaxValue.
        Assert.Equal(250, manager.GetLevelUpCost(1));
        Assert.Equal(int.MaxValue, manager.GetLevelUpCost(2));

        manager.IncreaseLevel();
        Program.Destroy(manager);
        // Waking directly rather than through Start leaves PlayerPrefs as IncreaseLevel left it,
        // so a level of 2 shows that the raise was saved.
        m_manager = Program.Wake(config, levelUpCost);
        Assert.Equal(2, m_manager.CustomerLevel);
    }

    [Fact]
    public void ListOfWeightZeroIsNeverDrawnFrom()
    {
        GameConfig config = Config("always");
        WordWeight never = new WordWeight { list = new RequestList { words = new[] { "never" } }, weight = 0 };
        config.levels[0].levelWords = new[] { config.levels[0].levelWords[0], never };
        CustomerManager manager = Start(0, config, new LevelUpCost());
        // A hundred customers in a row all ask for "always", so the weight-0 list never supplies a
        // word.
        for (int i = 0; i < 100; ++i)
        {
            Assert.Equal("always", manager.GetCurrentRequest());
            manager.GetNextCustomer();
        }
    }
}
