using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One class, as the tests share CustomerManager.Instance, the events and PlayerPrefs.
/// </summary>
public class CustomerManagerTests : IDisposable
{
    private CustomerManager m_manager;
    private int m_offer;
    private bool m_isFinal;
    private CustomerManager.DIALOG_TYPE m_type;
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

    private void OnChangedEvaluation(CustomerManager.DIALOG_TYPE type, string guess)
    {
        m_type = type;
        m_guess = guess;
    }

    /// <summary>
    /// One level-1 customer asking for one of the words, with a max offer of 100 and no dialog lines.
    /// </summary>
    private static GameConfig Config(float stricness, int nStrikes, params string[] words)
    {
        CustomerData customer = new CustomerData { level = 1, stricness = stricness, nStrikes = nStrikes, dialogOptions = new[] { new DialogList() } };
        RequestLevel level = new RequestLevel { minReward = 100, maxReward = 100, levelWords = new[] { new WordWeight { list = new RequestList { words = words }, weight = 1 } } };
        return new GameConfig { customers = new[] { customer }, levels = new[] { level } };
    }

    private static void Draw(params (string name, float prob)[] guesses)
    {
        GameEvents.SendDrawGuessEvent(guesses.Select(g => new DrawingGuess { name = g.name, prob = g.prob }).ToList());
    }

    private CustomerManager Start(int savedLevel, GameConfig gameConfiguration, LevelUpCost levelUpCost)
    {
        if (m_manager != null)
        {
            Program.Destroy(m_manager);
        }
        PlayerPrefs.SetInt("CustomerLevel", savedLevel);
        m_manager = Program.Wake(gameConfiguration, levelUpCost);
        return m_manager;
    }

    [Fact]
    public void StartsWithACustomerOfTheSavedLevel()
    {
        string data = Path.Combine(AppContext.BaseDirectory, "data");
        GameConfig config = Program.LoadAsset<GameConfig>(data);
        CustomerManager manager = Start(1, config, Program.LoadAsset<LevelUpCost>(data));

        RequestLevel level = config.levels[1];
        Assert.Equal(2, manager.GetCurrentCustomer().level);
        Assert.Contains(manager.GetCurrentRequest(), level.levelWords.SelectMany(ww => ww.list.words));
        Assert.InRange(manager.GetMaxOffer(), level.minReward, level.maxReward);
    }

    [Fact]
    public void RequestInOtherCaseIsMatchedAndNotNamedAsTheOtherGuess()
    {
        Start(0, Config(60, 2, "Apple"), new LevelUpCost());
        Draw(("apple", 0.3f), ("cat", 0.2f));

        Assert.Equal(CustomerManager.DIALOG_TYPE.NOT_GOOD_ENOUGH, m_type);
        Assert.Equal("cat", m_guess);
    }
}
