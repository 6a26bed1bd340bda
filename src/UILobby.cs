/*
 * Runs the lobby's two-state layout, where the Music and Like lists slide between a lowered
 * position with the tile picker in use and a raised position where the lists scroll. Start hooks
 * drag events onto each list. While a list is scrolled to its top, dragging moves that list and
 * the tile strip together, clamped to their ranges. On release the panels snap up or down through
 * DOTween in ScrollUpOrDownRects or ScrollUpOrDownRectsLike, and both lists share the
 * isTopOfMusicPanel state. The class also opens the quit popup on Escape, sends the first-touch
 * funnel event and switches tabs.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UILobby : MonoBehaviour
{
    /// <summary>
    /// Tab identities that UIListMusic uses to choose which list to build; Max is not tested
    /// anywhere in the shown code.
    /// </summary>
    public enum TabMenu
    {
        Music,
        Like,
        Max
    }

    public ScrollRect scrollRectMusic;
    public ScrollRect scrollRectLike;
    public ScrollRect scrollRectTile;
    public GameObject objTileContent;
    public GameObject objSelectFrame;
    public GameObject objSelectedTile;
    public Toggle[] ToggleTabMenu;
    public GameObject[] ObjListMenus;

    public UITileSelector uiTileSelector;

    public GameObject ObjTileArrowGroup;

    /// <summary>
    /// True while the lists are raised; only the two ScrollUpOrDown methods set it, and both
    /// end-drag handlers read it to decide which snap applies.
    /// </summary>
    bool isTopOfMusicPanel;
    /// <summary>
    /// The pointer position and panel y values captured at drag start; drags add the total finger
    /// travel to these instead of per-frame deltas.
    /// </summary>
    Vector2 startPoint;
    float startPointScrollMusic;
    float startPointScrollLike;
    float startPointScrollTile;

    /// <summary>
    /// Snapshot written by SavePositionScrollRects and restored by SetPositionScrollRects; Start
    /// seeds the Music and tile values.
    /// </summary>
    Vector3 lastPosScrollRectMusic;
    Vector3 lastPosScrollRectLike;
    Vector3 lastPosScrollRectTile;

    /// <summary>
    /// The lists share the music range and the tile strip has its own range; raising moves all of
    /// them toward their larger y.
    /// </summary>
    private float durationOfMove = 0.5f;
    private float musicMaxYPos = -193;              // 음악 스크롤 패럴 가장 위 위치
    private float musicMinYPos = -434f;             // 음악 스크롤 패널 가장 아래 위치
    private float tileMaxYPos = 570;                // 타일 스크롤 패널 가장 위 위치
    private float tileMinYPos = 320f;               // 타일 스크롤 패널 가장 아래 위치

    void Start ()
    {
        #region scroll view event triggers

        // Each ScrollRect object must carry an EventTrigger component or this lookup returns null
        // and Start throws; the entries are added alongside the ScrollRect's own drag handling.
        EventTrigger eventTrigger = scrollRectMusic.GetComponent<EventTrigger>();

        EventTrigger.Entry triggerBegin = new EventTrigger.Entry();
        triggerBegin.eventID = EventTriggerType.BeginDrag;
        triggerBegin.callback.AddListener((data) => { OnBeginDragPanel((PointerEventData)data); });
        eventTrigger.triggers.Add(triggerBegin);

        EventTrigger.Entry triggerDrag = new EventTrigger.Entry();
        triggerDrag.eventID = EventTriggerType.Drag;
        triggerDrag.callback.AddListener((data) => { OnDragPanel((PointerEventData)data); });
        eventTrigger.triggers.Add(triggerDrag);

        EventTrigger.Entry triggerEnd = new EventTrigger.Entry();
        triggerEnd.eventID = EventTriggerType.EndDrag;
        triggerEnd.callback.AddListener((data) => { OnEndDragPanel((PointerEventData)data); });
        eventTrigger.triggers.Add(triggerEnd);

        EventTrigger eventTrigger2 = scrollRectLike.GetComponent<EventTrigger>();

        EventTrigger.Entry triggerBegin2 = new EventTrigger.Entry();
        triggerBegin2.eventID = EventTriggerType.BeginDrag;
        triggerBegin2.callback.AddListener((data) => { OnBeginDragPanelLike((PointerEventData)data); });
        eventTrigger2.triggers.Add(triggerBegin2);

        EventTrigger.Entry triggerDrag2 = new EventTrigger.Entry();
        triggerDrag2.eventID = EventTriggerType.Drag;
        triggerDrag2.callback.AddListener((data) => { OnDragPanelLike((PointerEventData)data); });
        eventTrigger2.triggers.Add(triggerDrag2);

        EventTrigger.Entry triggerEnd2 = new EventTrigger.Entry();
        triggerEnd2.eventID = EventTriggerType.EndDrag;
        triggerEnd2.callback.AddListener((data) => { OnEndDragPanelLike((PointerEventData)data); });
        eventTrigger2.triggers.Add(triggerEnd2);
        #endregion

        // Starts in the lowered state, the same flags ScrollUpOrDownRects(true) sets, except that
        // the select button and arrow group are left as they are.
        scrollRectMusic.enabled = false;
        scrollRectLike.enabled = false;
        objTileContent.SetActive(true);
        objSelectFrame.SetActive(true);
        objSelectedTile.SetActive(false);

        // Saved before clamping, so SetPositionScrollRects restores the scene's authored position
        // unless SavePositionScrollRects runs first.
        lastPosScrollRectMusic = scrollRectMusic.transform.localPosition;
        lastPosScrollRectTile = scrollRectTile.transform.localPosition;

        scrollRectMusic.transform.localPosition = new Vector3(0, Mathf.Clamp(scrollRectMusic.transform.localPosition.y, musicMinYPos, musicMaxYPos), 0);
        scrollRectTile.transform.localPosition = new Vector3(0, Mathf.Clamp(scrollRectTile.transform.localPosition.y, tileMinYPos, tileMaxYPos), 0);

        #region WA: 스크롤뷰가 초기위치로 돌아가는 것을 방지하기 위해
        // The coroutine sets the positions again one frame later, after the first frame's updates
        // have run.
        StartCoroutine(waitStartCanvasUpdate());
        #endregion
    }

    IEnumerator waitStartCanvasUpdate()
    {
        yield return null;

        // Both end at their minimums, the same positions that ScrollUpOrDownRects(true) tweens to.
        scrollRectMusic.transform.localPosition = new Vector3(0, musicMinYPos, 0);    // 잠깐 내렸다가 제자리위치시킴
        scrollRectTile.transform.localPosition = new Vector3(0, tileMinYPos, 0);
    }


    void Update ()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupQuitGame, QuitGame);
        }

        // Only touch 0 is checked, and the event is sent on each new touch of it while the lobby
        // is active, not only the first one.
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel((int)AppEventManager.InitialLaunchFunnelSteps._03FirstTimeTouched);
            }
        }
	}

    private void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Only the Music list and the tile strip are saved; the Like list's position is not included.
    /// </summary>
    public void SavePositionScrollRects()
    {
        lastPosScrollRectMusic = scrollRectMusic.transform.localPosition;
        lastPosScrollRectTile = scrollRectTile.transform.localPosition;
    }

    public void SetPositionScrollRects()
    {
        scrollRectMusic.transform.localPosition = lastPosScrollRectMusic;
        scrollRectTile.transform.localPosition = lastPosScrollRectTile;
    }

    public void OnBeginDragPanel(PointerEventData data)
    {
        // Both lists' begin-drag handlers write startPoint and startPointScrollTile, so these hold
        // whichever drag began last.
        startPoint = data.position;
        startPointScrollMusic = scrollRectMusic.transform.localPosition.y;
        startPointScrollTile = scrollRectTile.transform.localPosition.y;
    }
    public void OnDragPanel(PointerEventData data)
    {
        // Total travel since BeginDrag in screen pixels; e.g. a start y of 300 and a current y of
        // 420 give 120, which moves the list and tile up by 120 from their start positions before
        // clamping.
        float draggedDistance = data.position.y - startPoint.y;

        // A normalizedPosition.y of 1 or more means the list content is at its top; only then does
        // dragging move the whole panel, otherwise the ScrollRect scrolls its content.
        if (scrollRectMusic.normalizedPosition.y >= 1)
        {
            scrollRectMusic.transform.localPosition = new Vector3(0, Mathf.Clamp(startPointScrollMusic + draggedDistance, musicMinYPos, musicMaxYPos), 0);
            scrollRectTile.transform.localPosition = new Vector3(0, Mathf.Clamp(startPointScrollTile + draggedDistance, tileMinYPos, tileMaxYPos), 0);
        }
    }
    public void OnEndDragPanel(PointerEventData data)
    {
        // Midpoint of the music range: (-434 + -193) / 2 = -313.5.
        float half = (musicMinYPos + musicMaxYPos) * 0.5f;

        // While lowered, an upward flick (a last-frame delta of 20 px or more) or a release above
        // the midpoint raises the panels; otherwise they stay where the drag left them, with no
        // tween back.
        if (!isTopOfMusicPanel)
        {
            if (data.delta.y >= 20 || scrollRectMusic.transform.localPosition.y >= half)
            {
                ScrollUpOrDownRects(false);
            }
        }
        else
        {
            // While raised, a downward flick counts only if the list is at its top, but a release
            // below the midpoint lowers the panels either way; resetting normalizedPosition puts
            // the list at its top for the next raise.
            if ((data.delta.y < -20 && scrollRectMusic.normalizedPosition.y >= 1) || scrollRectMusic.transform.localPosition.y < half)
            {
                ScrollUpOrDownRects(true);
                scrollRectMusic.normalizedPosition = new Vector2(0, 1);
            }
        }
    }

    /// <summary>
    /// Tweens all three panels together, but the state flags change at once, so isTopOfMusicPanel
    /// and the ScrollRects' enabled flags are set before the motion finishes.
    /// </summary>
    public void ScrollUpOrDownRects(bool isDown)
    {
        if (isDown)
        {
            scrollRectMusic.transform.DOLocalMoveY(musicMinYPos, durationOfMove);    
            scrollRectLike.transform.DOLocalMoveY(musicMinYPos, durationOfMove);
            scrollRectTile.transform.DOLocalMoveY(tileMinYPos, durationOfMove);      
        }
        else
        {
            scrollRectMusic.transform.DOLocalMoveY(musicMaxYPos, durationOfMove);
            scrollRectLike.transform.DOLocalMoveY(musicMaxYPos, durationOfMove);
            scrollRectTile.transform.DOLocalMoveY(tileMaxYPos, durationOfMove);
        }

        isTopOfMusicPanel = !isDown;
        // The lists scroll only while raised; while lowered, the drag handlers move the panels
        // instead.
        scrollRectMusic.enabled = !isDown;
        scrollRectLike.enabled = !isDown;
        objTileContent.SetActive(isDown);
        objSelectFrame.SetActive(isDown);
        objSelectedTile.SetActive(!isDown);

        if (isDown)
        {
            // The select button comes back only if the currently selected tile is Free;
            // selectedTileIndex must be a valid index into listTileSheetData.
            if (MonoSingleton<TileData>.Inst.listTileSheetData[uiTileSelector.selectedTileIndex].LockType == TileData.TileLockType.Free)
            {
                uiTileSelector.objSelectedButton.SetActive(true);
            }
        }
        else
        {
            uiTileSelector.objSelectedButton.SetActive(false);
        }

        ObjTileArrowGroup.SetActive(isDown);
    }


    /// <summary>
    /// Like-list counterpart of OnBeginDragPanel, reading the Like list's y instead of the Music
    /// list's.
    /// </summary>
    public void OnBeginDragPanelLike(PointerEventData data)
    {
        startPoint = data.position;
        startPointScrollLike = scrollRectLike.transform.localPosition.y;
        startPointScrollTile = scrollRectTile.transform.localPosition.y;
    }
    public void OnDragPanelLike(PointerEventData data)
    {
        float draggedDistance = data.position.y - startPoint.y;
        if (scrollRectLike.normalizedPosition.y >= 1)
        {
            scrollRectLike.transform.localPosition = new Vector3(0, Mathf.Clamp(startPointScrollLike + draggedDistance, musicMinYPos, musicMaxYPos), 0);
            scrollRectTile.transform.localPosition = new Vector3(0, Mathf.Clamp(startPointScrollTile + draggedDistance, tileMinYPos, tileMaxYPos), 0);
        }
    }
    public void OnEndDragPanelLike(PointerEventData data)
    {
        float half = (musicMinYPos + musicMaxYPos) * 0.5f;

        if (!isTopOfMusicPanel)
        {
            if (data.delta.y >= 20 || scrollRectLike.transform.localPosition.y >= half)
            {
                ScrollUpOrDownRectsLike(false);
            }
        }
        else
        {
            if ((data.delta.y < -20 && scrollRectLike.normalizedPosition.y >= 1) || scrollRectLike.transform.localPosition.y < half)
            {
                ScrollUpOrDownRectsLike(true);
                scrollRectLike.normalizedPosition = new Vector2(0, 1);
            }
        }
    }

    /// <summary>
    /// Same as ScrollUpOrDownRects, toggling both lists' scrolling. The select button and arrow
    /// group are left as they are.
    /// </summary>
    public void ScrollUpOrDownRectsLike(bool isDown)
    {
        if (isDown)
        {
            scrollRectMusic.transform.DOLocalMoveY(musicMinYPos, durationOfMove);   
            scrollRectLike.transform.DOLocalMoveY(musicMinYPos, durationOfMove);    
            scrollRectTile.transform.DOLocalMoveY(tileMinYPos, durationOfMove);     
        }
        else
        {
            scrollRectMusic.transform.DOLocalMoveY(musicMaxYPos, durationOfMove);
            scrollRectLike.transform.DOLocalMoveY(musicMaxYPos, durationOfMove);
            scrollRectTile.transform.DOLocalMoveY(tileMaxYPos, durationOfMove);
        }

        isTopOfMusicPanel = !isDown;
        scrollRectMusic.enabled = !isDown;
        scrollRectLike.enabled = !isDown;
        objTileContent.SetActive(isDown);
        objSelectFrame.SetActive(isDown);
        objSelectedTile.SetActive(!isDown);
    }


    /// <summary>
    /// Called on every toggle change; calls with false are ignored, and a true call sets each
    /// menu's visibility from its toggle's isOn, so ToggleTabMenu and ObjListMenus must be in
    /// matching order and ObjListMenus must be at least as long.
    /// </summary>
    public void OnPressToggleTabMenu(bool enabled)
    {
        if (enabled)
        {
            for (int i = 0; i < ToggleTabMenu.Length; i++)
            {
                ObjListMenus[i].SetActive(ToggleTabMenu[i].isOn);
            }

            SoundSFX.Play(SFXIndex.Click);
        }
    }
}
