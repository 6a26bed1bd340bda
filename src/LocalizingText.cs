/*
 * Fills the Text on this object with the localized string for StringKey at start, and again
 * whenever Refresh is called.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizingText : MonoBehaviour {

    [SerializeField]
    public string StringKey = string.Empty;
	
	void Start () {
        Refresh();
	}
	
	public void Refresh()
    {
        Text t = this.gameObject.GetComponent<Text>();
        if(t)
        {
            MonoSingleton<LocalizingStringManager>.Inst.SetFont(t);
            string val = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue(StringKey);
            // The localized font is applied either way, but a null or empty lookup keeps the
            // existing text.
            if (!string.IsNullOrEmpty(val))
                t.text = val;
        }
    }
}
