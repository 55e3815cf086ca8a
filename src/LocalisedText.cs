/*
 * Shows the localised string for a stored key on a Unity Text component, fetched from the
 * LocalisationManager singleton. OnEnable and the Text setter look up the key only when it differs
 * from the last applied one or no lookup has happened yet. Format fills placeholders in the
 * looked-up string, reloading it first after an earlier Format.
 */
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 0618
#pragma warning disable 0168
#pragma warning disable 0219
#pragma warning disable 0414

[RequireComponent(typeof(Text))]
public class LocalisedText : MonoBehaviour
{
    #region PRIVATE_MEMBERS

    private const string UNDEFINED_STRING_KEY = "undefined_string";

    [SerializeField]
    private string localisation_string = UNDEFINED_STRING_KEY;

    /// <summary>
    /// Key last applied by Localise; ShouldLocalise compares it with localisation_string to skip
    /// repeat lookups.
    /// </summary>
    private string currentStringKey = UNDEFINED_STRING_KEY;

    private bool formatted = false;

    /// <summary>
    /// True until the first Localise call, so the first enable or set looks up even if the keys
    /// match.
    /// </summary>
    private bool forceLocalise = true;

    private Text text;
    #endregion
    #region UNITY_CALLBACKS

    private void OnEnable()
    {
        if (ShouldLocalise())
        {
            Localise(localisation_string);
        }
    }
    #endregion
    public string Text
    {
        set
        {
            localisation_string = value;
            if (ShouldLocalise())
            {
                Localise(value);
            }
        }
    }
    public Color Color
    {
        set { GetText().color = value; }
    }
    public bool Format(params object[] args)
    {
        if (formatted)
        {
            //can only format this text once without the string changing (we store the string), otherwise the format args get all weird
            //this is easier than having to add symbols to the original string keys and escaping and permature optimisation of a single load etc.
            Localise(currentStringKey);
        }
        else if (forceLocalise)
        {
            Localise(localisation_string);
        }

        string localisedText = GetText().text;
        // Null or empty looked-up text is left as is and reported as false.
        if (string.IsNullOrEmpty(localisedText))
        {
            return false;
        }

        // Placeholders beyond the given args, such as {1} with one arg, make string.Format throw.
        string formattedText = string.Format(localisedText, args);
        SetText(formattedText);
        formatted = true;
        return true;
    }
    #region PRIVATE_MEMBER_FUNCTIONS

    private bool ShouldLocalise()
    {
        return forceLocalise || localisation_string != currentStringKey;
    }

    private void Localise(string stringKey)
    {
        string localisedString = Singleton<LocalisationManager>.Instance.GetLocalisedString(stringKey);
        SetText(localisedString);
        currentStringKey = stringKey;
        forceLocalise = false;
        // Cleared so the next Format works from this fresh, unformatted text.
        formatted = false;
        return;
    }

    private Text GetText()
    {
        if (text == null)
        {
            text = GetComponent<Text>();
        }
        return text;
    }

    private void SetText(string value)
    {
        GetText().text = value;
    }
    #endregion
}
