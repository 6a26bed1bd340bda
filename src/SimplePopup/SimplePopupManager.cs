using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace SimplePopup
{
    /// <summary>
    /// A message with buttons. CreatePopup sets the message, AddButton queues a button, ShowPopup
    /// builds the buttons from prefabButton under buttonParent and shows the panel; any press
    /// closes it before the button's action runs.
    /// </summary>
    public class SimplePopupManager : MonoBehaviour
    {
        public static SimplePopupManager Instance;

        public GameObject popup;
        public Text textMessage;
        public GameObject prefabButton;
        public Transform buttonParent;

        private List<SimplePopupButton> buttons = new List<SimplePopupButton>();

        void Awake()
        {
            Instance = this;
        }

        public void CreatePopup(string message)
        {
            ClosePopup();
            textMessage.text = message;
        }

        public void AddButton(string text, Action onClick)
        {
            buttons.Add(new SimplePopupButton(text, Color.black, Color.white, buttonParent, prefabButton, () =>
            {
                ClosePopup();
                onClick();
            }));
        }

        public void ShowPopup()
        {
            foreach (var button in buttons)
                button.Create();

            popup.SetActive(true);
        }

        void ClosePopup()
        {
            popup.SetActive(false);

            foreach (var button in buttons)
                button.Destroy();
            buttons.Clear();
        }
    }
}
