/*
 * Holds shirt layouts in a tree keyed by character, then outfit, then country. Start fills the
 * tree by overwriting this component's fields from the "TShirt/TShirtData" text asset in
 * Resources. GetData walks the tree with exact, case-sensitive matches, falls back to the outfit's
 * "default" country, and otherwise returns a new TShirtData. SaveAs creates any missing level,
 * stores the data, and writes the whole tree as JSON to TShirtData.json in the streaming assets
 * folder. Remove changes only the in-memory tree.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/*
 * Loads in the character data, so we can pull the correct layout.
 */
public class TShirtDataManager : SingletonMonoBehaviour<TShirtDataManager>
{
    [System.Serializable]
    public class CharacterData
    {
        public string Character;
        public OutfitData[] Outifts;
    }

    [System.Serializable]
    public class OutfitData
    {
        public string Outfit;
        public CountryData[] Countries;
    }
    [System.Serializable]
    public class CountryData
    {
        public string Country;
        public TShirtData Data;
    }

    /// <summary>
    /// Filled by JsonUtility, so these field names, Outifts included, must match the JSON keys.
    /// </summary>
    public CharacterData[] Characters;

    public void Start()
    {
        TextAsset file = Resources.Load<TextAsset>("TShirt/TShirtData");

        if (file != null)
        {
            // FromJsonOverwrite fills this existing component, because a MonoBehaviour cannot be
            // created by FromJson. Fields missing from the JSON keep their current values.
            JsonUtility.FromJsonOverwrite(file.text, this);

            Resources.UnloadAsset(file);
        }
        else
        {
            Debug.LogError("[TShirtDataManager] Could not find the TShirtData.json file.");
        }
    }

    public TShirtData GetData(string Character, string Outfit, string Country)
    {
        CharacterData character = Characters.FirstOrDefault(c => { return c.Character.Equals(Character); });

        if (character != null)
        {
            OutfitData outfit = character.Outifts.FirstOrDefault(o => { return o.Outfit.Equals(Outfit); });

            if (outfit != null)
            {
                CountryData country = outfit.Countries.FirstOrDefault(c => { return c.Country.Equals(Country); });

                if (country != null)
                {
                    // The stored instance is returned, not a copy, so changes the caller makes to
                    // it alter the tree.
                    return country.Data;
                }
                else
                {
                    // For an unknown country such as "fr" under a known outfit, the outfit's
                    // "default" entry supplies the layout.
                    country = outfit.Countries.FirstOrDefault(c => { return c.Country.Equals("default"); });

                    if (country != null)
                    {
                        return country.Data;
                    }
                }
            }
        }

        // This fresh object has the default layouts and is not added to the tree.
        return new TShirtData();
    }

    internal void SaveAs(string Character, string Outfit, string Country, TShirtData theData)
    {
        CharacterData character = Characters.FirstOrDefault(c => { return c.Character.Equals(Character); });

        if (character == null)
        {
            // The arrays have fixed size, so each new entry is added by copying into a list and
            // converting back.
            List<CharacterData> _char = new List<CharacterData>(Characters);
            character = new CharacterData() { Character = Character, Outifts = new OutfitData[]{  } };
            _char.Add(character);
            Characters = _char.ToArray();
        }

        OutfitData outfit = character.Outifts.FirstOrDefault(o => { return o.Outfit.Equals(Outfit); });

        if (outfit == null)
        {
            List<OutfitData> _out = new List<OutfitData>(character.Outifts);
            outfit = new OutfitData() { Outfit = Outfit, Countries = new CountryData[]{  } };
            _out.Add(outfit);
            character.Outifts = _out.ToArray();
        }

        CountryData country = outfit.Countries.FirstOrDefault(c => { return c.Country.Equals(Country); });

        if (country == null)
        {
            List<CountryData> _country = new List<CountryData>(outfit.Countries);
            country = new CountryData() { Country = Country, Data = theData };
            _country.Add(country);
            outfit.Countries = _country.ToArray();
        }
        else
        {
            // An existing entry takes the given instance by reference.
            country.Data = theData;
        }

        // The whole component is serialized, so every character is written, not just the edited
        // one.
        string jsonData = JsonUtility.ToJson(this, true);

        // CreateText replaces any existing file at this path.
        System.IO.StreamWriter sw = System.IO.File.CreateText(Application.streamingAssetsPath + "/TShirtData.json");
        sw.Write(jsonData);
        sw.Close();
    }

    internal void Remove(string Character, string Outfit, string Country, TShirtData theData)
    {
        CharacterData character = Characters.FirstOrDefault(c => { return c.Character.Equals(Character); });

        if (character != null)
        {
            OutfitData outfit = character.Outifts.FirstOrDefault(o => { return o.Outfit.Equals(Outfit); });

            if (outfit != null)
            {
                CountryData country = outfit.Countries.FirstOrDefault(c => { return c.Country.Equals(Country); });

                if (country != null)
                {
                    List<CountryData> _country = new List<CountryData>(outfit.Countries);
                    // Every entry with this country name is filtered out, duplicates included.
                    // Nothing is written to disk here.
                    outfit.Countries = _country.Where(c => !c.Country.Equals(Country)).ToArray();
                }
            }
        }
    }
}
