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

    public void Dispose()
    {
        Program.Destroy(m_manager);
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
}
