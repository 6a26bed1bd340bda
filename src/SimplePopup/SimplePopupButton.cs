using UnityEngine;
using UnityEngine.UI;
using System;

namespace SimplePopup
{
    /// <summary>
    /// This class represents a button on a popup.
    /// To create a new Simple Popup Button, you shouls use the constructor described later.
    /// </summary>
    class SimplePopupButton
    {

        private String text;
        private Color textColor;
        private Color backgroundColor;

        private GameObject gameObject;

        private Transform parentTransform;

        private GameObject prefab;

        private Action onClickEvent;

        /// <summary>
        /// Leaves prefab unset, and Create needs one to instantiate.
        /// </summary>
        public SimplePopupButton()
        {
            
        }
        /// <summary>
        /// Constructor of the Simple Popup Button
        /// </summary>
        /// <param name="text">Text that contains the button</param>
        /// <param name="textColor">Color of the text of the button</param>
        /// <param name="backgroundColor">Color of the background of the button</param>
        /// <param name="parentTransform">Transform of the parent, the canvas or the panel that contains the button</param>
        /// <param name="prefab">GameObject (prefab) that represents the graphics of the button.
        /// This GameObject should has a Button OnClick event and a child with a Text Component
        /// Create gets the childre (first, #0, position) Text Component to add the prefered text</param>
        /// <param name="onClickEvent">Delegate that will be triggered when the button be pressed.</param>
        public SimplePopupButton(String text, Color textColor, Color backgroundColor, Transform parentTransform, GameObject prefab, Action onClickEvent)
        {
            this.text = text;
            this.textColor = textColor;
            this.backgroundColor = backgroundColor;
            this.parentTransform = parentTransform;
            this.prefab = prefab;
            this.onClickEvent = onClickEvent;      
        }

        /// <summary>
        /// Each call instantiates a new object and overwrites gameObject. Destroy then removes only
        /// the latest one.
        /// </summary>
        public void Create()
        {
            gameObject = GameObject.Instantiate(prefab);

            // Passing false keeps the prefab's local layout under the parent. Scale is forced to 1
            // afterwards.
            gameObject.transform.SetParent(parentTransform, false);
            gameObject.transform.localScale = new Vector3(1,1,1);

            // onClickEvent is read at click time, so a null delegate fails on the click and not
            // here.
            gameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                onClickEvent.Invoke();
            });

            gameObject.GetComponent<Image>().color = backgroundColor;

            // The prefab root needs Button and Image. Only child 0 gets the label, so without
            // children, text and textColor go unused.
            if (gameObject.transform.childCount != 0)
            {
                gameObject.transform.GetChild(0).GetComponent<Text>().text = text;
                gameObject.transform.GetChild(0).GetComponent<Text>().color = textColor;
            }
        }

        public void Destroy()
        {
            // Unity's check is false once the object is destroyed or was never created, so
            // repeated calls do nothing.
            if (gameObject)
            {
                GameObject.Destroy(gameObject);
            }
        }
    }
}
