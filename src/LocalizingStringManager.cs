/*
 * Loads the LangSheet resource once in Awake and fills a key-to-text dictionary from the column
 * that matches the device's system language. Any language not listed falls back to the English
 * column. GetLangValue returns an empty string for unknown keys instead of throwing, so callers
 * must use it after this Awake has run. SetLangValue first sets the language font on a UI Text and
 * then writes the looked-up string into it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LocalizingStringManager : MonoSingleton<LocalizingStringManager>
{
    public Font FontDefault;
    public Font FontJapanese;

    private Dictionary<string, string> dicStringByKey = new Dictionary<string, string>();

    public override void Awake()
    {
        base.Awake();

        LangSheet langSheet = Resources.Load<LangSheet>("LangSheet");

        // Rows are stored through the indexer, so a duplicate key keeps the last row's text
        // instead of throwing. The system language is the same for every row, so one column fills
        // the whole dictionary.
        for (int i = 0; i < langSheet.dataArray.Length; ++i)
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Korean:
                    dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Kr;
                    break;

                case SystemLanguage.Vietnamese:
                    dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Vn;
                    break;

                case SystemLanguage.Indonesian:
                    dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Id;
                    break;

                case SystemLanguage.Portuguese:
                    dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Pt;
                    break;

                case SystemLanguage.Spanish:
                    dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Es;
                    break;

                case SystemLanguage.Japanese:
                    dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Jp;
                    break;
                    
                case SystemLanguage.Thai:
                    dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Th;
                    break;

                case SystemLanguage.Turkish:
                    dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Tr;
                    break;
                default:
                    // For example, a French device gets the En column.
                    dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].En; //default language
                    break;
            }
        }
    }

    private void Start()
    {
    }

    public string GetLangValue(string key)
    {
        if (dicStringByKey.ContainsKey(key))
        {
            return dicStringByKey[key];
        }
        else
        {
            // An unknown key is logged and yields an empty string, so a Text set through
            // SetLangValue becomes blank.
            Debug.Log("key is null : " + key);
            return string.Empty;
        }
    }
    public void SetLangValue(Text text, string key)
    {
        SetFont(text);

        text.text = GetLangValue(key);
    }

    /// <summary>
    /// Only Japanese changes the font; for other languages the Text keeps its current font, and
    /// FontDefault is not assigned here.
    /// </summary>
    public void SetFont(Text text)
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Japanese:
                text.font = FontJapanese;
                break;               
        }
    }
}
