/*
 * Drives one play session of a song. Start resets state and stacks the opening rows. The first
 * OnPressButtonStart launches GameLoop, which spawns a TileRow each time the clock currentTime
 * passes IntervalOfCreatingTime * createdNoteRow, and scrolls tileRowContainer down one row
 * spacing per interval. IncreaseClearRow advances clearRow and, at SongParser's upgrade points,
 * raises tier and curBPM and realigns the clock to the new interval. At song end GameLoop waits on
 * ProcessBonusTime, which restores the saved clock and position afterwards. FailGame, PauseGame
 * and RestartGame stop and resume play through isPlaying, isPausing and retryCount.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class GameManager : MonoSingleton<GameManager> {
    public enum GameMode {
        Normal,
        Endless
    }

    /// <summary>
    /// Also the time one row takes to scroll one row spacing. GetDurationOfSingleNote derives it
    /// from curBPM, and it is recomputed whenever curBPM changes.
    /// </summary>
    public float IntervalOfCreatingTime; // 타일 하나의 생성 시간
    public float curBPM;
    /// <summary>
    /// Play clock in seconds. A row is due when it exceeds IntervalOfCreatingTime * createdNoteRow,
    /// so setting it to that product makes the next spawn fall due on the next played frame.
    /// </summary>
    public float currentTime;
    public Transform tileRowContainer;
    public TileRow tileRowPrefab;
    private List<Chord> ChordsOfCurrentRow;
    /// <summary>
    /// Number of song rows spawned so far, and also the index passed to SongParser.GetChords for
    /// the next row.
    /// </summary>
    private int createdNoteRow = 0;
    /// <summary>
    /// Index of the row the player must clear next. IsClearRow compares against it, and PauseGame
    /// and RestartGame look up the TileRow whose currentRow equals it.
    /// </summary>
    public int clearRow = 0;

    /// <summary>
    /// Handle to the running EffectUpgradeTier, kept so ProcessBonusTime can stop it.
    /// </summary>
    private Coroutine upgradeTier;

    /// <summary>
    /// Vertical spacing between rows in canvas units. The scroll speed ShowingTimePerTile /
    /// IntervalOfCreatingTime moves the container exactly one spacing per spawn interval.
    /// </summary>
    public readonly float ShowingTimePerTile = 285f;
    /// <summary>
    /// Y of the newest row. ResetData overwrites this initial value before Start spawns anything.
    /// </summary>
    private float lastTileGeneratedPosition = 1200f;

    public CanvasScaler canvasScaler;

    public Sprite[] arraySpriteBG;
    public Image ImgBG;

    public GameObject UITier;
    /// <summary>
    /// -1 means no tier reached. Tiers 0-2 are shown as stars and tiers 3-5 as crowns.
    /// </summary>
    public int tier = -1;
    /// <summary>
    /// Upgrade counter that IncreaseClearRow advances together with tier and uses to pick curBPM.
    /// </summary>
    private int subTier = -1;
    public GameObject[] ObjTierStar = new GameObject[3];
    public GameObject[] ObjTierCrown = new GameObject[3];

    public Text textScore;
    public Text textDesc;

    public GameObject UIJewel;
    public GameObject EffDecreaseJewel;

    public GameObject EffStarOn;
    public GameObject EffCrownOn;

    [HideInInspector]
    public GameMode gameMode;
    // isPlaying : 처음 시작하든지 재시도를 하든지 재생이 시작됨
    public bool isPlaying { get; private set; }
    public bool isBonusPlaying { get; private set; }
    /// <summary>
    /// Set by PauseGame so the next OnPressButtonStart only resumes, without starting GameLoop
    /// again or playing the start sound.
    /// </summary>
    private bool isPausing;

    /// <summary>
    /// Number of continues taken. ProcessGameFail offers a continue only while this is below 3.
    /// </summary>
    public int retryCount { get; private set; }

    /// <summary>
    /// Jewels earned this run from tier upgrades and the high-score bonus, passed to the result
    /// popup.
    /// </summary>
    public int savedJewel { get; private set; }
    public int bonusJewel { get; private set; }

    public int curScore { get; private set; }
    public int orgScore { get; private set; }

    /// <summary>
    /// Cached vectors reused when placing spawned rows.
    /// </summary>
    private Vector3 zero = Vector3.zero;
    private Vector3 one = Vector3.one;

    private void Start() {
        ResetData();

        // Pre-increments the current song's playCount and stores it through SongData, then bumps
        // the global and session counters before reporting the start.
        MonoSingleton<SongData>.Inst.SetPlayCount(MonoSingleton<SongParser>.Inst.curMusic.index, ++MonoSingleton<SongParser>.Inst.curMusic.playCount);
        ++MonoSingleton<PlayerDataManager>.Inst.TotalPlayCount;
        ++MonoSingleton<PlayerDataManager>.Inst.PlayCountForInterstitialAd;
        ++AppEventManager.m_TempBox.sessionGamePlayCount;
        MonoSingleton<AppEventManager>.Inst.SendAppEventGameStarted(MonoSingleton<SongParser>.Inst.curMusic.musicTitle, MonoSingleton<SongParser>.Inst.curMusic.index + 1);
        MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel((int)AppEventManager.InitialLaunchFunnelSteps._98GameStarted);

        // Number of song rows placed before play, plus one empty lead row (i == -1) below them.
        var count = 6;

        // Aligns the clock with the six pre-spawned rows, so GameLoop's first due check is for row
        // 6.
        currentTime = IntervalOfCreatingTime * count;

        // Each pass moves up 285 units. With a 1920-high canvas the rows land at 2775 (lead row),
        // 3060 (row 0) and so on up to 4485 (row 5), and SetAsFirstSibling keeps the newest row
        // first in the hierarchy.
        for (int i = -1; i < count; i++) {
            lastTileGeneratedPosition += ShowingTimePerTile;
            if(i == -1){
                var Obj = SpawnString.Spawn(SpawnStringType.TileRow);
                Obj.transform.SetParent(tileRowContainer);
                Obj.transform.localPosition = zero;
                Obj.transform.localScale = one;

                var tileRow = Obj.GetComponent<TileRow>();
                tileRow.transform.localPosition = new Vector3(0, lastTileGeneratedPosition);
                tileRow.transform.SetAsFirstSibling();

                // The lead row gets no chords and row index -1, so it does not advance
                // createdNoteRow.
                tileRow.SetData(null, i, false, MonoSingleton<PlayerDataManager>.Inst.TileIndex);
            }
            else{
                ChordsOfCurrentRow = MonoSingleton<SongParser>.Inst.GetChords(createdNoteRow);

                var Obj = SpawnString.Spawn(SpawnStringType.TileRow);
                Obj.transform.SetParent(tileRowContainer);
                Obj.transform.localPosition = zero;
                Obj.transform.localScale = one;

                var tileRow = Obj.GetComponent<TileRow>();
                tileRow.transform.localPosition = new Vector3(0, lastTileGeneratedPosition);
                tileRow.transform.SetAsFirstSibling();

                tileRow.SetData(ChordsOfCurrentRow, createdNoteRow, false, MonoSingleton<PlayerDataManager>.Inst.TileIndex);
                createdNoteRow++;
            }
        }

        // Shifts the container down six spacings (1710 units) so the stacked rows start lower on
        // screen.
        tileRowContainer.transform.localPosition = new Vector3(0, -ShowingTimePerTile * count, 0);

        // Opens the tutorial popup when the saved flag is false or missing.
        if(!PlayerPrefsX.GetBool( MonoSingleton<PlayerDataManager>.Inst.KEY_IS_TUTORIAL_SHOWN, false )){
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupTutorial);
        }
    }

    /// <summary>
    /// Runs for the whole session. It keeps yielding while isPlaying is false, so pauses and
    /// continues resume this same loop.
    /// </summary>
    IEnumerator GameLoop() {
        // 게임 재시도일 때는 BPM 설정 X
        if(retryCount == 0 && gameMode == GameMode.Endless){
            // Endless mode starts at the rush BPM, matching IncreaseClearRow's Endless formula,
            // which adds increments to rushBPM.
            curBPM = MonoSingleton<SongParser>.Inst.rushBPM;
            IntervalOfCreatingTime = GetDurationOfSingleNote(curBPM);
        }

        while (true) {
            if (isPlaying) {
                currentTime += Time.deltaTime;

                // 타일을 생성해야하는 시간일 때
                if( currentTime > IntervalOfCreatingTime * createdNoteRow ) {
                    // Reaching the song end while loop equals 1 triggers the bonus; otherwise
                    // spawning just continues with the next row index.
                    bool isEndSong = MonoSingleton<SongParser>.Inst.IsEndOfSong(createdNoteRow);

                    // 특정 곡이 끝났을 때
                    if (isEndSong && MonoSingleton<SongParser>.Inst.loop == 1) {
                        // 보너스 타임 처리
                        isBonusPlaying = true;

                        // GameLoop waits here until the bonus finishes and has restored its saved
                        // clock, row count and container position.
                        yield return StartCoroutine(ProcessBonusTime());

                        isBonusPlaying = false;

                        // curBPM may have changed during play, so the interval is recomputed and
                        // the clock realigned to the restored row count.
                        IntervalOfCreatingTime = GetDurationOfSingleNote(curBPM);
                        currentTime = IntervalOfCreatingTime * createdNoteRow;

                        // Normal 모드일 때는 엔들리스 모드 돌입 X
                        if (gameMode == GameMode.Normal) {
                            // Normal mode ends here: the result popup gets tier, score, jewels,
                            // BPM and retry count, and the lobby scene is loaded.
                            var popupResult = MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupGameResult) as UIPopupGameResult;
                            popupResult.SetData( tier, curScore, savedJewel, (int)curBPM, retryCount);
                            MonoSingleton<SceneControlManager>.Inst.LoadScene(SceneType.Lobby);
                            yield break;
                        }
                    }

                    ChordsOfCurrentRow = MonoSingleton<SongParser>.Inst.GetChords(createdNoteRow);
                    lastTileGeneratedPosition += ShowingTimePerTile;

                    var Obj = SpawnString.Spawn(SpawnStringType.TileRow);
                    Obj.transform.localPosition = zero;
                    Obj.transform.localScale = one;

                    var tileRow = Obj.GetComponent<TileRow>();
                    tileRow.transform.localPosition = new Vector3(0, lastTileGeneratedPosition);
                    tileRow.transform.SetAsFirstSibling();

                    tileRow.SetData(ChordsOfCurrentRow, createdNoteRow, false, MonoSingleton<PlayerDataManager>.Inst.TileIndex);
                    createdNoteRow++;
                }

                // 타일 하나가 1초에 285씩 내려옴
                tileRowContainer.transform.localPosition -= new Vector3(0, Time.deltaTime * ShowingTimePerTile/ IntervalOfCreatingTime, 0);
            }

            yield return null;
        }
    }

    /// <summary>
    /// Shows the tier panel and jewel counter in place of the score for three seconds: one second
    /// for the star or crown effect, then two more.
    /// </summary>
    IEnumerator EffectUpgradeTier(){
        UITier.SetActive(true);
        textScore.gameObject.SetActive(false);

        UIJewel.SetActive(true);
        PlayEffectGetJewel();

        // Tiers 0-2 light star number tier. Tiers 3-5 hide all stars and light crown tier % 3, so
        // tier 4 lights crown 1 while the crown lit at tier 3 stays on.
        if(tier < 3){
            // Fades the background only when a sprite exists for this tier.
            if(arraySpriteBG.Length > tier)
                StartCoroutine(ProcessFadeBG(tier));

            ObjTierStar[tier].SetActive(true);

            var eff = Instantiate(EffStarOn, ObjTierStar[tier].transform);
            eff.transform.localPosition = Vector3.zero;
            // Timed so the effect goes even when ProcessBonusTime stops this coroutine.
            Destroy(eff, 1f);

            yield return new WaitForSeconds(1f);
        }
        else if(tier < 6){
            foreach(var star in ObjTierStar){
                star.SetActive(false);
            }
            ObjTierCrown[tier % 3].SetActive(true);

            var eff = Instantiate(EffCrownOn, ObjTierCrown[tier % 3].transform);
            eff.transform.localPosition = Vector3.zero;
            Destroy(eff, 1f);

            yield return new WaitForSeconds(1f);
        }

        yield return new WaitForSeconds(2f);
        UITier.SetActive(false);
        textScore.gameObject.SetActive(true);

        UIJewel.SetActive(false);
    }

    /// <summary>
    /// Plays bonus rows on the same clock and scroll as GameLoop. Afterwards it restores the
    /// pre-bonus clock, row count, newest-row position and container position, so the song resumes
    /// from the row where it stopped.
    /// </summary>
    IEnumerator ProcessBonusTime() {
        SoundSFX.Play(SFXIndex.BonusTimeStart);
        // Eff_levelup 코루틴이 도중에 종료된 경우 처리
        if (upgradeTier != null) {
            // Stopping the upgrade effect keeps its delayed UI reset from running during the
            // bonus, which sets those panels itself.
            StopCoroutine(upgradeTier);
        }
        StartCoroutine(ProcessShowingTextDesc("GAME_TEXT_BONUS_TIME"));
        UIJewel.SetActive(true);
        
        UITier.SetActive(false);

        var prevCurrentTime = currentTime;
        var prevLastTileGeneratedPosition = lastTileGeneratedPosition;
        var prevCreatedNotedRows = createdNoteRow;
        var prevPosition = tileRowContainer.transform.localPosition;

        var WaitDestroying = 0;
        int bonusTileCount = 0;
        // Target for the sum of SetData return values. It is 20 when the song's stored Tier is
        // below 2, in either mode, and 10 otherwise.
        int settedBonusTileCount = 10;

        if(gameMode == GameMode.Normal && MonoSingleton<SongParser>.Inst.curMusic.Tier < 2){
           settedBonusTileCount = 20;
        }
        else if(gameMode == GameMode.Endless){
            if(MonoSingleton<SongParser>.Inst.curMusic.Tier >= 2){
                settedBonusTileCount = 10;
            }
            else{
                settedBonusTileCount = 20;
            }
        }

        int createdBonusRowCount = 0;

        var listBonusTiled = new List<TileRow>();

        // Once the target is reached, each due interval only advances the row counter and position
        // without spawning. The loop ends after createdBonusRowCount*2+1 such intervals; with 8
        // bonus rows that is 17 extra intervals for them to scroll away.
        while ( WaitDestroying < createdBonusRowCount*2 + 1 ) {
            if (isPlaying) {
                currentTime += Time.deltaTime;

                // 타일을 생성해야하는 시간일 때
                if (currentTime > IntervalOfCreatingTime * createdNoteRow) {
                    if(bonusTileCount < settedBonusTileCount){
                        lastTileGeneratedPosition += ShowingTimePerTile;

                        // Incremented before SetData, unlike in GameLoop, so bonus rows take the
                        // indices after the saved row count; these indices are discarded on
                        // restore.
                        createdNoteRow++;

                        var Obj = SpawnString.Spawn(SpawnStringType.TileRow);
                        Obj.transform.SetParent(tileRowContainer);
                        Obj.transform.localPosition = zero;
                        Obj.transform.localScale = one;

                        var tileRow = Obj.GetComponent<TileRow>();
                        tileRow.transform.localPosition = new Vector3(0, lastTileGeneratedPosition);
                        tileRow.transform.SetAsFirstSibling();

                        bonusTileCount += tileRow.SetData(null, createdNoteRow, true, MonoSingleton<PlayerDataManager>.Inst.TileIndex);
                        listBonusTiled.Add(tileRow);
                        Debug.Log("bonusTileCOunt = " + bonusTileCount);
                        createdBonusRowCount++;

                    }
                    else{
                        WaitDestroying++;
                        // 보너스 타일 생성이 끝나도 일단 더미 타일은 만들어준다.
                        lastTileGeneratedPosition += ShowingTimePerTile;

                        createdNoteRow++;
                    }
                }

                // 타일 하나가 1초에 285씩 내려옴
                tileRowContainer.transform.localPosition -= new Vector3(0, Time.deltaTime * ShowingTimePerTile/ IntervalOfCreatingTime, 0);
            }

            yield return null;
        }

        foreach(var tileRow in listBonusTiled){
            tileRow.ResetBonusTile();
        }
        listBonusTiled.Clear();

        // Restoring the container position also moves the remaining song rows back to where they
        // were when the bonus began.
        currentTime = prevCurrentTime;
        lastTileGeneratedPosition = prevLastTileGeneratedPosition;
        createdNoteRow = prevCreatedNotedRows;
        tileRowContainer.transform.localPosition = prevPosition;

        StartCoroutine(ProcessShowingTextDesc("GAME_TEXT_ENDLESS_TIME"));
        UIJewel.SetActive(false);
    }

    /// <summary>
    /// Replaces the score text with a localized message for three seconds, then swaps back.
    /// </summary>
    IEnumerator ProcessShowingTextDesc(string langKey) {
        textScore.gameObject.SetActive(false);
        textDesc.gameObject.SetActive(true);
        MonoSingleton<LocalizingStringManager>.Inst.SetLangValue(textDesc, langKey);
        yield return new WaitForSeconds(3f);
        textScore.gameObject.SetActive(true);
        textDesc.gameObject.SetActive(false);
    }

    void ResetData() {
        // 곡 시작을 위한 초기화
        currentTime = 0f;
        createdNoteRow = 0;
        
        curBPM = MonoSingleton<SongParser>.Inst.bpm;
        IntervalOfCreatingTime = GetDurationOfSingleNote(curBPM);
        // New rows start two spacings above the canvas height; with a height of 1920 this is 2490.
        lastTileGeneratedPosition = GetCanvasScaleHeight() + ShowingTimePerTile * 2;

        tileRowContainer.transform.localPosition = Vector3.zero;

        tier = -1;
        UITier.SetActive(false);
        UIJewel.SetActive(false);
        textScore.gameObject.SetActive(true);
        textDesc.gameObject.SetActive(false);

        curScore = 0;
        // curScore is zeroed first, so SetCurScore(0) only refreshes the label and plays its
        // pulse.
        SetCurScore(0);

        clearRow = 0;

        for(int i = 0; i < 3; i++){
            ObjTierStar[i].SetActive(false);
            ObjTierCrown[i].SetActive(false);
        }

        MonoSingleton<SongParser>.Inst.ResetData();
    }

    /// <summary>
    /// Serves as first start, resume after a pause and resume after a continue. Only the first
    /// call, with retryCount 0 and no pause, records the mode and starts GameLoop; every call sets
    /// isPlaying.
    /// </summary>
    public void OnPressButtonStart(GameMode gameMode) {
        // 재시도를 했을 때는 게임 시작 버튼을 누르지 않아도 된다.
        if( retryCount == 0 && !isPausing ) {
            this.gameMode = gameMode;
            StartCoroutine(GameLoop());
        }

        if(!isPausing){
            // The tile sheet's Voice value picks which start sound plays. Resuming from a pause
            // plays none.
            var index = MonoSingleton<PlayerDataManager>.Inst.TileIndex;
            if(MonoSingleton<TileData>.Inst.listTileSheetData[index].Voice == 1)
                SoundSFX.Play(SFXIndex.GameStartButtonDog);
            else
                SoundSFX.Play(SFXIndex.GameStartButtonCat);
        }
        isPausing = false;
        isPlaying = true;
    }

    /// <summary>
    /// Scales SongParser's single-key duration by 120 / bpm. With 0.5 s, 120 BPM gives 0.5 s and
    /// 180 BPM gives about 0.333 s.
    /// </summary>
    public float GetDurationOfSingleNote(float bpm) {
        return MonoSingleton<SongParser>.Inst.singleKeyDuration / (bpm / 120);
    }

    /// <summary>
    /// Converts a time measured at the base single-key duration to the current BPM. With
    /// singleKeyDuration 0.5 and curBPM 240, 1.0 becomes 2 * 0.25 = 0.5.
    /// </summary>
    public double ChangeIntervalForCurBPM(double time) {
        return time / MonoSingleton<SongParser>.Inst.singleKeyDuration * GetDurationOfSingleNote(curBPM);
    }

    /// <summary>
    /// Adds value rather than setting it, updates the label and plays a 0.2 s scale pulse to 1.2
    /// and back.
    /// </summary>
    public void SetCurScore(int value) {
        curScore += value;
        textScore.text = curScore.ToString();
        var seq = DOTween.Sequence();
        seq.Append(textScore.transform.DOScale(1.2f, 0.1f));
        seq.Append(textScore.transform.DOScale(1f, 0.1f));
        seq.Play();
    }

    /// <summary>
    /// Accumulates like SetCurScore but touches no UI.
    /// </summary>
    public void SetOrgScore(int value) {
        orgScore += value;
    }

    /// <summary>
    /// True only for the row the player must clear next.
    /// </summary>
    public bool IsClearRow(int row) {
        return clearRow == row;
    }

    /// <summary>
    /// The upgrade check uses clearRow before value is added, so the point is tested on the index
    /// of the row being cleared.
    /// </summary>
    public void IncreaseClearRow(int value) {
        if(MonoSingleton<SongParser>.Inst.GetUpgradePointOfTier(clearRow)){
            subTier++;
            tier++;
            // Jewels and the upgrade effect stop after tier 5, while BPM keeps rising with
            // subTier.
            if(tier < 6){
                SaveJewel(GetJewelCountAboutTier(tier));

                upgradeTier = StartCoroutine(EffectUpgradeTier());
                Debug.Log("TIER : " + tier);
            }

            if(gameMode == GameMode.Normal){
                // The first three upgrades give bpm + (subTier+1) * bpmIncrementPerLoop, and later
                // ones rushBPM + (subTier-2) * rushBPMIncrementPerLoop. With bpm 100 and an
                // increment of 10, subTier 0-2 give 110, 120 and 130, and subTier 3 gives rushBPM
                // plus one rush increment.
                if(subTier < 3){
                    curBPM = MonoSingleton<SongParser>.Inst.bpm + (subTier+1) * MonoSingleton<SongParser>.Inst.bpmIncrementPerLoop;
                }
                else{
                    curBPM = MonoSingleton<SongParser>.Inst.rushBPM + (subTier-2) * MonoSingleton<SongParser>.Inst.rushBPMIncrementPerLoop;
                }
            }
            else if(gameMode == GameMode.Endless){
                curBPM = MonoSingleton<SongParser>.Inst.rushBPM + (subTier+1) * MonoSingleton<SongParser>.Inst.rushBPMIncrementPerLoop;
            }

            IntervalOfCreatingTime = GetDurationOfSingleNote(curBPM);
            // Realigning the clock to the current row count restarts the spawn schedule at the new
            // interval, so the next row falls due on the next played frame.
            currentTime = IntervalOfCreatingTime * createdNoteRow;
        }

        clearRow += value;
    }

    // 게임 실패 시 호출
    public void FailGame() {
        StartCoroutine(ProcessGameFail());
    }

    /// <summary>
    /// Stops play and waits two seconds, then either offers a continue wired to RestartGame or ends
    /// the run.
    /// </summary>
    IEnumerator ProcessGameFail() {
        // 실패 시 실패 효과음
        SoundSFX.Play("C1");

        isPlaying = false;

        yield return new WaitForSeconds(2f);

        // 재시도가 가능할 때
        if (retryCount < 3 && tier > -1) {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupContinueGame, RestartGame);
        }
        // 재시도 더 이상 불가능할 때
        else {
            // Beating the song's stored highest score at tier 2 or higher adds 10 jewels before
            // the result is shown.
            if(curScore > MonoSingleton<SongParser>.Inst.curMusic.HighestScore && tier >= 2){
                // 최고 기록 갱신 시 추가 보상
                SaveJewel(10);
            }
            var popupResult = MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupGameResult) as UIPopupGameResult;
            popupResult.SetData( tier, curScore, savedJewel, (int)curBPM, retryCount);
            MonoSingleton<SceneControlManager>.Inst.LoadScene(SceneType.Lobby);
        }
    }

    /// <summary>
    /// Prepares a continue. It finds the TileRow whose currentRow equals clearRow, places a fresh
    /// row one spacing below it at the end of the hierarchy, resets every tile of that row and puts
    /// the resume button on the new row. retryCount goes up first, so the next OnPressButtonStart
    /// resumes the running GameLoop instead of starting another.
    /// </summary>
    void RestartGame() {
        retryCount++;

        TileRow last = null;
        // last is set back to null on each miss, so after the loop it holds either the matching
        // row or null.
        foreach (Transform obj in tileRowContainer) {
            last = obj.GetComponent<TileRow>();
            if(last != null && last.currentRow == clearRow) {
                break;
            }
            last = null;
        }

        var Obj = SpawnString.Spawn(SpawnStringType.TileRow);
        Obj.transform.localPosition = new Vector3(0, last.transform.localPosition.y - ShowingTimePerTile);
        Obj.transform.localScale = one;

        var tileRow = Obj.GetComponent<TileRow>();
        tileRow.transform.SetAsLastSibling();

        tileRow.SetData(null, 0, false, MonoSingleton<PlayerDataManager>.Inst.TileIndex);

        var count = last.tiles.Count;

        for(int i = 0; i < count; i++) {
            last.tiles[i].ResetTile(null, 0);
            last.tiles[i].SetBaseData(false);
        }

        last.ResetEnabledTileCount();

        tileRow.SetResumeButton();
    }

    public void PauseGame() {
        // 보너스 타임에 게임 종료 불가
        if (isBonusPlaying)
            return;

        // isPausing makes the next OnPressButtonStart a silent resume.
        isPlaying = false;
        isPausing = true;

        TileRow last = null;
        foreach (Transform obj in tileRowContainer) {
            last = obj.GetComponent<TileRow>();
            if(last != null && last.currentRow == clearRow) {
                break;
            }
            last = null;
        }

        var Obj = SpawnString.Spawn(SpawnStringType.TileRow);
        Obj.transform.localPosition = new Vector3(0, last.transform.localPosition.y - ShowingTimePerTile);
        Obj.transform.localScale = one;

        var tileRow = Obj.GetComponent<TileRow>();
        tileRow.transform.SetAsLastSibling();

        tileRow.SetData(null, 0, false, MonoSingleton<PlayerDataManager>.Inst.TileIndex);

        var count = last.tiles.Count;

        for(int i = 0; i < count; i++) {
            last.tiles[i].ResetTile(null, 0);
            last.tiles[i].SetBaseData(false);
        }

        last.ResetEnabledTileCount();

        // Unlike in RestartGame, the resume button goes on the reset current row rather than on
        // the new one below it.
        last.SetResumeButton();
    }

    public float GetCanvasScaleWidth() {
        return canvasScaler.GetComponent<RectTransform>().rect.width;
    }

    /// <summary>
    /// Size of the scaler's RectTransform in canvas units, the same units used for row positions.
    /// </summary>
    public float GetCanvasScaleHeight() {
        return canvasScaler.GetComponent<RectTransform>().rect.height;
    }

    /// <summary>
    /// Cross-fades to the tier's background over one second. The original fades to half alpha while
    /// a child copy with the new sprite fades from half to full; then the original takes the sprite
    /// at full white and the copy is destroyed.
    /// </summary>
    IEnumerator ProcessFadeBG(int tier) {
        const float duration = 1f;

        ImgBG.DOFade(0.5f, duration);

        var obj = Instantiate(ImgBG.gameObject, ImgBG.transform);
        var img = obj.GetComponent<Image>();
        img.sprite = arraySpriteBG[tier];
        img.color = new Color(1, 1, 1, 0.5f);
        img.DOFade(1, duration);

        yield return new WaitForSeconds(duration);
        ImgBG.sprite = arraySpriteBG[tier];
        ImgBG.color = Color.white;

        Destroy(obj);
    }

    public void SaveJewel(int incJewel){
        savedJewel += incJewel;
    }

    /// <summary>
    /// Jewels for reaching tiers 0-5 are 3, 4, 5, 7, 8 and 10, 37 in all; any other tier gives 0.
    /// </summary>
    int GetJewelCountAboutTier(int tier){
        if(tier == 0){
            return 3;
        }
        else if(tier == 1){
            return 4;
        }
        else if(tier == 2){
            return 5;
        }
        else if(tier == 3){
            return 7;
        }
        else if(tier == 4){
            return 8;
        }
        else if(tier == 5){
            return 10;
        }
        return 0;
    }

    /// <summary>
    /// Shows the jewel-decrease effect on the canvas for 1.85 seconds; callers must run it as a
    /// coroutine.
    /// </summary>
    public IEnumerator PlayEffectDecreaseJewel(){
        var Obj = Instantiate(EffDecreaseJewel, canvasScaler.transform);

        yield return new WaitForSeconds(1.85f);

        Destroy(Obj);
    }

    /// <summary>
    /// Refreshes the jewel count label, searching inactive children too, and pulses the counter to
    /// 1.5 and back.
    /// </summary>
    public void PlayEffectGetJewel(){
        UIJewel.GetComponentInChildren<Text>(true).text = savedJewel.ToString();
        
        var seq = DOTween.Sequence();
        seq.Append(UIJewel.transform.DOScale(1.5f, 0.1f));
        seq.Append(UIJewel.transform.DOScale(1f, 0.1f));
        seq.SetEase(Ease.InCubic);
        seq.Play();
    }
}
