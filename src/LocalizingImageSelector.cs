/*
 * On start, shows SpriteKorean on the attached Image when the system language is Korean and that
 * sprite is set; otherwise the Image keeps its sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizingImageSelector : MonoBehaviour {
    public bool setNativeSize = false;
    public Sprite SpriteKorean;


	void Start () {
        Image img = GetComponent<Image>();
       
        if (img)
        {
            var language = Application.systemLanguage;

            switch (language)
            {
                case SystemLanguage.Korean:
                    if (SpriteKorean)
                        img.sprite = SpriteKorean;
                    break;
            }
            
            // This runs for every language, so the image is resized even when its sprite was not
            // swapped.
            if(setNativeSize)
                img.SetNativeSize();
        }
	}
	
}
