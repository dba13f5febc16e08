/*
 * Keeps an integer in memory as two differently XOR-masked copies, and saves it to PlayerPrefs as
 * an encrypted string that holds the value twice. AntiHackBase<T> owns the prefs key and the
 * save/load format in SaveToDisc and LoadFromDisc. Subclasses supply the in-memory storage through
 * p_value and wire up SaveToPrefs and LoadFromPrefs. A stored entry whose two halves disagree or
 * cannot be decrypted loads back as default(T). The load takes a parser delegate because the base
 * class only ever sees text.
 */
using UnityEngine;
using System;



public abstract class AntiHackBase<T>
{
    /// <summary>
    /// Converts the validated text from prefs back into T.
    /// </summary>
    public delegate T ParserDelegate(string val);

    private const string DELIMITER = "|::AAA::|";
    private string m_key;
    public abstract T p_value { get; set; }

    public AntiHackBase()
    {
        // Goes through the abstract setter, so the subclass property runs here; C# field
        // initializers such as AntiHackInt.dynamicXor have already run by this point.
        p_value = default(T);
    }
    public AntiHackBase(string key)
        : this()
    {
        m_key = key;
    }

    public abstract void SaveToPrefs();
    public abstract void LoadFromPrefs();


    protected void SaveToDisc()
    {
        var password = new SimpleAES();

        //don't encrypt by server
        var result = password.Encrypt(p_value.ToString() + DELIMITER + p_value.ToString());
        PlayerPrefs.SetString(m_key, result);
    }

    protected void LoadFromDisc(ParserDelegate ParserFunc)
    {
        var password = new SimpleAES();
        // Sentinel returned when the key is absent; seeing it unchanged means nothing was saved,
        // so decryption is skipped.
        var defaultString = "|::AAA::||::AAA::|";

        var value = PlayerPrefs.GetString(m_key, defaultString);

        if (value.Equals(defaultString))
        {
            p_value = default(T);
            return;
        }

        var result = password.Decrypt(value);

        // A null from Decrypt means both ciphers failed; zero parts sends it to the mismatch
        // branch below.
        var split = result == null
            ? new string[0]
            : result.Split(new string[] { DELIMITER }, StringSplitOptions.RemoveEmptyEntries);

        //only when user changed prefs manually he get 0 points
        if (split.Length < 2 || !split[0].Equals(split[1]))
        {
            // A missing half, mismatched halves or undecryptable data all reset to default instead
            // of throwing.
            p_value = default(T);
            if (split.Length < 2)
            {
                Debug.LogError("CHEATER ");
            }
            else
            {
                Debug.LogError("CHEATER " + split[0] + "::" + split[1]);
            }
        }
        else
        {
            // Only the first half is parsed, since both are equal here.
            p_value = ParserFunc(split[0]);
        }
    }
}

public class AntiHackInt : AntiHackBase<int>
{
    private const int XOR_KEY = 1532713819;
    private const string UNIQUE_DELIMITER = "384W907";

    private string m_strValue;
    /// <summary>
    /// Random mask per instance, so the second stored copy differs between instances and runs.
    /// </summary>
    private int dynamicXor = new System.Random().Next();

    public AntiHackInt() { }
    public AntiHackInt(string key)
        : base(key)
    {
    }

    public override int p_value
    {
        get
        {
            if (m_strValue == null)
            {
                Debug.LogWarning("returned 0,1");
                return 0;
            }
            // Worked case: a value of 5 is stored as (5 ^ XOR_KEY) and (5 ^ dynamicXor). Unmasking
            // gives 5 and 5, so 5 is returned; if either number was altered in memory, the two
            // differ and the getter yields 0.
            var c = m_strValue.Split(new string[] { UNIQUE_DELIMITER }, StringSplitOptions.RemoveEmptyEntries);
            if (c.Length != 2)
            {
                Debug.LogWarning("returned 0,31");
                return 0;
            }

            int a = int.Parse(c[0]);
            int b = int.Parse(c[1]);
            a = a ^ XOR_KEY;
            b = b ^ dynamicXor;

            return (a == b) ? a : 0;
        }
        set
        {
            int a = value ^ XOR_KEY;
            int b = value ^ dynamicXor;
            m_strValue = a.ToString() + UNIQUE_DELIMITER + b.ToString();
        }
    }

    public override void SaveToPrefs()
    {
        SaveToDisc();
    }
    public override void LoadFromPrefs()
    {
        // int.Parse serves as the ParserDelegate.
        LoadFromDisc(int.Parse);
    }
}
