/*
 * Shows one letter model at a time out of 26 child objects under letterModelRoot, each placed in
 * an A–Z table by the last character of its name. Awake builds the table and hides every child.
 * OnEnable then shows the manager's current letter while a word is being collected, or hides them
 * all. currentLetterId tracks the one visible child so SetLetter can hide it before showing the
 * next. The load-present hooks activate every letter for the duration of the load, then restore
 * only the current one.
 */
using UnityEngine;

public class LetterPickup : PickupBase, ILoadPresentMessages
{
	public Transform        letterModelRoot;
	GameObject[]            letters;
	int                     currentLetterId = -1;

	public override void Awake ()
	{
		base.Awake();

		// set up pointer table
		letters = new GameObject[26];
		for (int i = 0; i < letterModelRoot.childCount; i++)
		{
			GameObject child = letterModelRoot.GetChild(i).gameObject;
			string lastChar = child.name;
			// Only the final character of the child's name picks its slot, case-insensitively, so
			// a child named "Letter_q" fills slot 16.
			char letterChar = char.ToUpper(lastChar[(lastChar.Length - 1)]);
			int letterId = CharToLetterIndex(letterChar);

			letters[letterId] = child;

            letters[letterId].SetActive(false);
		}
	}

    public override void OnEnable()
    {
        base.OnEnable();

        if (LetterPickupManager.Instance.WordActive == true)
        {
            SetLetter(LetterPickupManager.Instance.GetCurrentLetter());
        }
        else
        {
            DisableAllCharacters();
        }
    }

	public override void RunValidation()
	{
		base.RunValidation();
		if (letterModelRoot == null)
			throw new ValidationException("LetterModelRoot is not set!", gameObject);
		// The table is only checked at play time, after Awake has filled it; an unfilled slot is
		// reported by its letter, e.g. slot 2 as 'C'.
		if (Application.isPlaying && letters != null)
		{
			if (letters.Length != 26)
				throw new ValidationException("Expected 26 letters", gameObject);
			for (int i = 0; i < letters.Length; i++)
				if (letters[i] == null)
					throw new ValidationException("Missing Letter: '" + (char)(i + 'A') + "'", gameObject);
		}
	}

	public void DisableAllCharacters()
	{
		currentLetterId = -1;
		for (int i = 0; i < letters.Length; i++)
		{
			letters[i].SetActive(false);
		}
	}

	public int CharToLetterIndex(char pChar)
	{
		// Upper-cases, then subtracts 'A', so 'c' and 'C' both map to 2.
		int letterId = (char.ToUpper(pChar) - 'A');
		return letterId;
	}

	public void SetLetter(char pChar)
	{
		int letterId = CharToLetterIndex(pChar);

        // -1 means no letter is shown, so there is nothing to hide.
        if (currentLetterId != -1)
        {
            letters[currentLetterId].SetActive(false);
        }

        letters[letterId].SetActive(true);
		currentLetterId = letterId;
	}

    public void OnWillPresentForLoad()
    {
        for (int i = 0; i < letters.Length; i++)
        {
            letters[i].SetActive(true);
        }
    }

    public void OnDidPresentForLoad()
    {
        for(int i = 0; i < letters.Length; i++)
        {
            // Leaves only the current letter active; with currentLetterId at -1, every letter ends
            // up hidden.
            letters[i].SetActive(i == currentLetterId);
        }
    }
}
