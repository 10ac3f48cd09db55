/*
 * Holds the active customer, its randomly drawn request word and maximum reward, and turns each
 * set of drawing guesses into an offer and a dialog type. Awake subscribes to DrawGuess, sets the
 * static instance, loads the saved level, buckets the configured customers by level and draws the
 * first customer, so a request exists before any guess arrives. Each DrawGuess event updates the
 * strike count and offer, then raises the offer-changed and evaluation events. GetCustomerDialog
 * turns a dialog type into a formatted line. GetNextCustomer resets strikes and the good-guess
 * latch between customers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CustomerManager : MonoBehaviour
{
    /// <summary>
    /// The DrawGuess handler here yields only NOT_TOP_GUESS, NOT_GOOD_ENOUGH, MORE_STRIKES_NEEDED
    /// and SUCCESS; every value selects a dialog pool in GetCustomerDialog.
    /// </summary>
    public enum DIALOG_TYPE
    {
        REQUEST,
        NOT_TOP_GUESS,
        NOT_GOOD_ENOUGH,
        MORE_STRIKES_NEEDED,
        SUCCESS,

        OFFER_TAKEN,
        PERFECT_TAKEN,
    }

    /// <summary>
    /// PlayerPrefs key under which the customer level persists between sessions.
    /// </summary>
    private const string CUSTOMER_LEVEL = "CustomerLevel";

    /// <summary>
    /// Each Awake overwrites this, so with several managers the last one awakened is the one
    /// returned.
    /// </summary>
    private static CustomerManager s_instance;

    [SerializeField] GameConfig m_gameConfiguration;
    [SerializeField] LevelUpCost m_levelUpCost;

    /// <summary>
    /// Keys are the customer's level minus one, so level-1 customers sit under key 0.
    /// </summary>
    private Dictionary<int, List<CustomerData>> m_customerListPerLevel = new Dictionary<int, List<CustomerData>>();

    private CustomerData m_currentCustomer;
    private string m_currentRequest;
    private int m_currentMaxOffer;
    private int m_currentOffer;
    private int m_strikes;
    /// <summary>
    /// Latch: once a correct guess clears the strictness, later correct guesses count as strikes
    /// whatever their probability, until GetNextCustomer.
    /// </summary>
    private bool m_gotItGood;

    private int m_customerLevel = 0;

    private string[] m_requestsDoneThisSession;

    public static CustomerManager Instance
    {
        get
        {
            return s_instance;
        }
    }

    public int CustomerLevel
    {
        get
        {
            return m_customerLevel;
        }
    }

    void Awake()
    {
        GameEvents.DrawGuess += GameEvents_DrawGuess;

        s_instance = this;
        m_customerLevel = PlayerPrefs.GetInt(CUSTOMER_LEVEL, 0);
        ClasifyCustomers();
        // Must follow ClasifyCustomers, which fills the buckets GetCustomerAtLevel reads.
        GetNextCustomer();
    }

    private void OnDestroy()
    {
        GameEvents.DrawGuess -= GameEvents_DrawGuess;
    }

    /// <summary>
    /// A level past the end of the cost array maps to int.MaxValue; with three costs, level 3
    /// returns int.MaxValue.
    /// </summary>
    public int GetLevelUpCost(int level)
    {
        if(level < m_levelUpCost.cost.Length)
        {
            return m_levelUpCost.cost[level];
        }
        else
        {
            return int.MaxValue;
        }
    }

    private void GameEvents_DrawGuess(List<DrawingGuess> guesses)
    {
        // otherGuess ends as the most probable guess whose name differs from the request, ignoring
        // case; it feeds the {1} slot of the reply.
        DrawingGuess otherGuess = null;
        DrawingGuess correctGuess = null;
        foreach (DrawingGuess g in guesses)
        {
            // The request match and the otherGuess filter below both ignore case, so a guess
            // differing only in case is the request and never the other guess.
            if (g.name.ToLower() == m_currentRequest.ToLower())
            {
                correctGuess = g;
            }
            if (otherGuess == null || otherGuess.prob < g.prob)
            {
                if (g.name.ToLower() != m_currentRequest.ToLower())
                {
                    otherGuess = g;
                }
            }
        }

        DIALOG_TYPE type = DIALOG_TYPE.NOT_TOP_GUESS;
        float customerStricness = m_currentCustomer.stricness / 100f;
        // Default NOT_TOP_GUESS offer; the int overload of Random.Range excludes its maximum, so a
        // max offer of 100 gives 1 to 24.
        m_currentOffer = UnityEngine.Random.Range(1, m_currentMaxOffer / 4);
        if (correctGuess != null)
        {
            if(correctGuess.prob >= customerStricness || m_gotItGood)
            {
                // One strike per qualifying DrawGuess event; with nStrikes 3 and max 100, the
                // first two give MORE_STRIKES_NEEDED with 50 to 74 and the third gives SUCCESS at
                // 100.
                m_strikes++;
                m_gotItGood = true;
                if (m_strikes < m_currentCustomer.nStrikes)
                {
                    type = DIALOG_TYPE.MORE_STRIKES_NEEDED;
                    m_currentOffer = UnityEngine.Random.Range(m_currentMaxOffer / 2, m_currentMaxOffer * 3 / 4);
                }
                else
                {
                    type = DIALOG_TYPE.SUCCESS;
                    m_currentOffer = m_currentMaxOffer;
                }
            }
            else
            {
                type = DIALOG_TYPE.NOT_GOOD_ENOUGH;
                // A correct guess below the strictness; for a max of 100 this gives 25 to 49.
                m_currentOffer = UnityEngine.Random.Range(m_currentMaxOffer / 4, m_currentMaxOffer / 2);
            }
        }

        GameEvents.SendChangedOfferEvent(m_currentOffer, type == DIALOG_TYPE.SUCCESS);
        // The empty string is sent when no guess differs from the request, including an empty
        // guess list.
        GameEvents.SendChangedEvaluationEvent(type, otherGuess != null ? otherGuess.name : "");
    }

    public void IncreaseLevel()
    {
        m_customerLevel++;
        PlayerPrefs.SetInt(CUSTOMER_LEVEL, m_customerLevel);
    }

    private void ClasifyCustomers()
    {
        foreach (CustomerData d in m_gameConfiguration.customers)
        {
            // Shifts to zero-based keys to match the lookups in GetCustomerAtLevel.
            int customerLevel = d.level - 1;
            if (m_customerListPerLevel.ContainsKey(customerLevel))
            {
                List<CustomerData> list = m_customerListPerLevel[customerLevel];
                list.Add(d);
            }
            else
            {
                List<CustomerData> list = new List<CustomerData>();
                list.Add(d);
                m_customerListPerLevel.Add(customerLevel, list);
            }
        }
    }

    private CustomerData GetCustomerAtLevel()
    {
        int customerLevel = m_customerLevel;

        // Falls back to the nearest lower level that has customers; with buckets 0 to 2 and level
        // 5, bucket 2 is used. Key 0 must exist, since the indexer below is reached even when it
        // does not.
        while (!m_customerListPerLevel.ContainsKey(customerLevel) && customerLevel > 0)
        {
            customerLevel--;
        }

        List<CustomerData> customerList = m_customerListPerLevel[customerLevel];
        return customerList[UnityEngine.Random.Range(0, customerList.Count)];
    }

    private string GetCustomerRequest()
    {
        int customerLevel = m_currentCustomer.level;
        // Request levels are indexed by customer level minus one, so levels[0] serves level-1
        // customers.
        RequestLevel level = m_gameConfiguration.levels[customerLevel - 1];

        float maxValue = 0;
        foreach (WordWeight ww in level.levelWords)
        {
            maxValue += ww.weight;
        }

        // Weighted draw: with weights 1 and 3 the sum is 4, and v below 1 picks the first list,
        // about a quarter of the time. The float Range can return maxValue itself, which no
        // cumulative sum exceeds, so the fallback after the loop handles it.
        float v = UnityEngine.Random.Range(0f, maxValue);
        float current = 0;
        for (int i = 0; i < level.levelWords.Length; ++i)
        {
            WordWeight ww = level.levelWords[i];
            current += ww.weight;
            if (v < current)
            {
                string[] words = level.levelWords[i].list.words;
                return words[UnityEngine.Random.Range(0, words.Length)];             
            }
        }

        string[] words2 = level.levelWords[0].list.words;
        return words2[UnityEngine.Random.Range(0, words2.Length)];
    }

    private int GetCustomerMaxOffer()
    {
        int customerLevel = m_currentCustomer.level;
        RequestLevel level = m_gameConfiguration.levels[customerLevel - 1];
        // Adds one because the int Range excludes its maximum, so maxReward itself can be drawn.
        return UnityEngine.Random.Range(level.minReward, level.maxReward + 1);
    }

    public void GetNextCustomer()
    {
        m_currentCustomer = GetCustomerAtLevel();
        m_currentRequest = GetCustomerRequest();
        m_currentMaxOffer = GetCustomerMaxOffer();
        m_strikes = 0;
        m_gotItGood = false;
    }

    public string GetCurrentRequest()
    {
        return m_currentRequest;
    }

    public int GetOffer()
    {
        return m_currentOffer;
    }

    public int GetMaxOffer()
    {
        return m_currentMaxOffer;
    }

    public CustomerData GetCurrentCustomer()
    {
        return m_currentCustomer;
    }

    public string GetCustomerDialog(DIALOG_TYPE type, string currentGuess = "")
    {
        // Pools the lines of the chosen type from every dialog asset of the current customer, so
        // lines are drawn across all sets at once.
        List<String> list = new List<string>(); 

        switch(type)
        {
            case DIALOG_TYPE.MORE_STRIKES_NEEDED:
                foreach (DialogList d in m_currentCustomer.dialogOptions)
                {
                    list.AddRange(d.moreStrikesNeeded);
                }
                break;
            case DIALOG_TYPE.NOT_GOOD_ENOUGH:
               
                foreach (DialogList d in m_currentCustomer.dialogOptions)
                {
                    list.AddRange(d.notGoodEnough);
                }
                break;
            case DIALOG_TYPE.NOT_TOP_GUESS:
                
                foreach (DialogList d in m_currentCustomer.dialogOptions)
                {
                    list.AddRange(d.notTopGuess);
                }
                break;
            case DIALOG_TYPE.REQUEST:
               
                foreach (DialogList d in m_currentCustomer.dialogOptions)
                {
                    list.AddRange(d.request);
                }
                break;
            case DIALOG_TYPE.SUCCESS:
                
                foreach (DialogList d in m_currentCustomer.dialogOptions)
                {
                    list.AddRange(d.success);
                }
                break;
            case DIALOG_TYPE.OFFER_TAKEN:
                
                foreach (DialogList d in m_currentCustomer.dialogOptions)
                {
                    list.AddRange(d.offerTaken);
                }
                break;
            case DIALOG_TYPE.PERFECT_TAKEN:
                
                foreach (DialogList d in m_currentCustomer.dialogOptions)
                {
                    list.AddRange(d.perfectTaken);
                }
                break;
        }

        // Returns NOT FOUND when the customer's dialog assets hold no line for this type.
        if (list == null || list.Count == 0)
        {
            return "NOT FOUND";
        }
        else
        {
            string final = list[UnityEngine.Random.Range(0, list.Count)];
            
            // Turns "a {0}" into "an {0}" for a vowel-initial word; only the first " {0}" is looked
            // at, and it gets the n only when the word before it is the article a or A.
            if(!String.IsNullOrEmpty(m_currentRequest) && StartWithVowel(m_currentRequest))
            {
                // Example: "a {0}" with request "apple" gives index 1, and text[0] is a at the
                // start, so an n is inserted, making "an {0}".
                int index = final.IndexOf(" {0}");
                if (FollowsArticleA(final, index))
                {
                    final = final.Insert(index, "n");
                }
            }
            if (!String.IsNullOrEmpty(currentGuess) && StartWithVowel(currentGuess))
            {
                int index = final.IndexOf(" {1}");
                if (FollowsArticleA(final, index))
                {
                    final = final.Insert(index, "n");
                }
            }

            // Every occurrence of each placeholder is replaced; the request appears in green and
            // the other guess in red rich-text tags.
            final = final.Replace("{0}", "<b><color=#98FB98>" + m_currentRequest + "</color></b>");
            final = final.Replace("{1}", "<b><color=#F08080>" + currentGuess + "</color></b>");

            return final;
        }
    }

    /// <summary>
    /// A missing placeholder gives index -1 and fails the first test; the last test rejects words
    /// such as "Visa" that only end in a.
    /// </summary>
    private bool FollowsArticleA(string text, int index)
    {
        // True when the word right before text[index] is the article a or A.
        return index >= 1 && (text[index - 1] == 'a' || text[index - 1] == 'A') && (index == 1 || !Char.IsLetter(text[index - 2]));
    }

    /// <summary>
    /// Checks the first letter against the ASCII vowels only, so "hour" and "unicorn" are judged by
    /// letter, not sound; callers test for empty first because word[0] needs a character.
    /// </summary>
    private bool StartWithVowel(string word)
    {
        char firstLetter = word[0];
        return firstLetter == 'a' || firstLetter == 'e' || firstLetter == 'i' || firstLetter == 'o' || firstLetter == 'u' || firstLetter == 'A' || firstLetter == 'E' || firstLetter == 'I' || firstLetter == 'O' || firstLetter == 'U';
    }
}
