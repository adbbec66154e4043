/*
 * Loads a word list from streaming assets, one entry per line, and checks text against it. Awake
 * reads the file directly, or through WWW when the path is a URL, in which case the list stays
 * null until the download finishes. CheckForNaughtyWords matches the trimmed whole value
 * case-insensitively, then each space-separated part, and returns the list entry that matched. A
 * check made before loading throws.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;

public class NaughtyListHelper : SingletonMonoBehaviour<NaughtyListHelper>
{
    private List<string> m_NaughtyList;

    public override void Awake()
    {
        base.Awake();

        string lFilePath = System.IO.Path.Combine(Application.streamingAssetsPath, "NaughtyList.txt");
        // A "://" path is a URL that File cannot read, so it is fetched asynchronously instead.
        if (lFilePath.Contains("://"))
        {
            StartCoroutine(_LoadNaughtyList());
        }
        else
        {
            _ProcessNaughtyList(System.IO.File.ReadAllText(lFilePath));
        }
    }

    private IEnumerator _LoadNaughtyList()
    {
        WWW lData = new WWW(Application.streamingAssetsPath + "/NaughtyList.txt");
        yield return lData;

        if (string.IsNullOrEmpty(lData.error))
        {
            _ProcessNaughtyList(lData.text);
        }
        else
        {
            Debug.LogError("Error reading naughty list: " + lData.error);
        }
    }

    private void _ProcessNaughtyList(string lLoadedText)
    {
        // Split on '\n' then strip '\r', so files with Windows line endings still match exactly.
        m_NaughtyList = new List<string>(lLoadedText.Split('\n'));
        for (int i = 0; i < m_NaughtyList.Count; i++)
        {
            m_NaughtyList[i] = m_NaughtyList[i].Replace("\r", string.Empty);
        }
        // Split always returns at least one element, so index 0 exists.
        Debug.Log(string.Format("Naughty List reads {0} bad words longfrom ({1}) to ({2}).",
            m_NaughtyList.Count, m_NaughtyList[0], m_NaughtyList[m_NaughtyList.Count - 1]));
    }

    public bool IsOnNaughtyList(string lValue)
    {
        // A match against an empty list entry returns "", which counts as not found here.
        return !string.IsNullOrEmpty(CheckForNaughtyWords(lValue));
    }

    public string CheckForNaughtyWords(string lValue)
    {
        if (m_NaughtyList == null)
        {
            throw new Exception("NaughtyList does not exist, something has gone terribly wrong here.");
        }

        // Throws on null input.
        lValue = lValue.Trim();

        for (int i = 0; i < m_NaughtyList.Count; i++)
        {
            // Whole-value match first: the entry "foo" matches " FOO " and returns "foo".
            if (lValue.Equals(m_NaughtyList[i], StringComparison.OrdinalIgnoreCase))
            {
                return m_NaughtyList[i];
            }
        }

        // Each part contains no spaces, so the recursion goes one level deep; an entry containing
        // a space can only match the whole value. "hello foo" fails whole, then the part "foo"
        // returns "foo".
        if (lValue.Contains(" "))
        {
            string[] lValueParts = lValue.Split(' ');
            for(int i = 0; i < lValueParts.Length; i++)
            {
                string lResult = CheckForNaughtyWords(lValueParts[i]);
                if (string.IsNullOrEmpty(lResult) == false)
                {
                    return lResult;
                }
            }
        }

        return null;
    }
}
