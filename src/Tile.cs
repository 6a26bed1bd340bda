/*
 * A tile inside a TileRow, one step or several steps long, reused from a pool. ResetTile prepares
 * it for a row position, then SetBaseData (bonus chance and target flag) or SetNoteData (notes,
 * length, sprite and note markers) configures it. A press on a target tile scores it, tells the
 * parent TileRow and plays its notes over time; a long tile fills while held and scores by how far
 * the fill got. A press on a non-target, non-bonus tile whose row is not below
 * GameManager.clearRow turns it red, blinks it and ends the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using PathologicalGames;

public class Tile : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    private TileRow parentTileRow;
    public Image tileImage;
    public Sprite SpriteWhite_Tile_1;
    public Sprite SpriteWhite_Tile_2;
    public Color rightHitColor;
    private Color wrongHitColor = Color.red;

    private List<Note> notes = new List<Note>();
    private double PressedTime;
    private List<int> playedNoteIndex = new List<int>();
    public bool isTargetTile { get; private set; }
    private int currentRow;

    private bool isBonusTile;
    private int sizeOfTile;
    private Coroutine playNote;

    private bool PressingTile;

    public GameObject effClickLongTile;
    public GameObject objGradation;
    public GameObject objTextEffect;
    private List<GameObject> listLongTileSoundSpot = new List<GameObject>();

    private GameObject effBonusTile;

    public Sprite sprBonusTile;

    public GameObject TouchSpace;
    public GameObject TouchSpaceEmpty;
    public Image ImageTouchSpace;
    public Image ImageTouchSpaceEmpty;
    
    private Color clear = Color.clear;
    private Color white = Color.white;
    
    private Vector3 zero = Vector3.zero;
    private Vector3 one = Vector3.one;

    private float height;
    private float width;

    private string strPlus = "+";

    private int tileLoopValue;

    private void Awake()
    {
        // Base size of one step, kept so SetNoteData can scale it and ResetTile can restore it.
        height = GetComponent<RectTransform>().rect.height;
        width = GetComponent<RectTransform>().rect.width;
    }

    public void HideTIle(){
        tileImage.color = clear;
    }

    public int SetBaseData(bool bonusTile){
        int jewelCount = 0;
        isBonusTile = bonusTile;
        // Pass count at setup, used later by PlayNotes to place notes in the right pass.
        tileLoopValue = MonoSingleton<SongParser>.Inst.loop;
        if (isBonusTile) {
            bool isNoob = MonoSingleton<SongParser>.Inst.curMusic.Tier < 2;
            // A bonus tile becomes a target with chance 1 in 2 when the music's Tier is below 2
            // and 1 in 4 otherwise, and then yields one jewel. isTargetTile is not cleared here,
            // so ResetTile has to run first.
            if (Random.Range (0, isNoob ? 2 : 4) == 0) {
                tileImage.sprite = sprBonusTile;
                isTargetTile = true;
                jewelCount = 1;
            }
        }

        if(isTargetTile){
            TouchSpace.SetActive(true);
            TouchSpaceEmpty.SetActive(false);
            tileImage.color = white;
        }else{
            TouchSpace.SetActive(false);
            TouchSpaceEmpty.SetActive(true);
            tileImage.color = clear;
        }

        return jewelCount;
    }

    public void SetNoteData(List<Note> listNote, bool targetTile, int size, int tileIndex){

        notes = listNote;
        isTargetTile = targetTile;
        sizeOfTile = size;
        // Height grows with length, e.g. 3 steps give three base heights.
        float height = this.height * sizeOfTile;

        GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);

        if (sizeOfTile > 1) { // 롱타일
            tileImage.sprite = MonoSingleton<TileData>.Inst.listLongTileSprite[tileIndex];
            objGradation.SetActive(true);
            objGradation.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
            objGradation.transform.GetChild(1).GetComponent<RectTransform>().sizeDelta = new Vector2(1.2f, height - 175);

            // Start of this tile's first row on GameManager's converted time scale within the
            // current pass: the row's creation time minus one converted song length per completed
            // loop.
            double firstKeyTiming = (currentRow * MonoSingleton<GameManager>.Inst.IntervalOfCreatingTime) - (MonoSingleton<GameManager>.Inst.ChangeIntervalForCurBPM(MonoSingleton<SongParser>.Inst.durationOfSong) * MonoSingleton<SongParser>.Inst.loop);
            for (int i = 0; i < notes.Count; i++) {
                // Fraction of the tile length where the note falls, e.g. 0.5 puts its marker
                // halfway up; notes at or before the tile start (value ≤ 0) get no marker.
                float value = (float)(MonoSingleton<GameManager>.Inst.ChangeIntervalForCurBPM(notes[i].Time) - firstKeyTiming) / (sizeOfTile * MonoSingleton<GameManager>.Inst.IntervalOfCreatingTime);
                if (value > 0) {
                    // 위치표시
                    var clone = SpawnString.Spawn(SpawnStringType.LongTileSoundSpot);
                    clone.transform.SetParent(objGradation.transform.GetChild(1));
                    clone.transform.localPosition = new Vector2(0, (height-52)*value);
                    clone.transform.localScale = one;
                    listLongTileSoundSpot.Add(clone);
                }
            }

        } else {  // 일반타일
            tileImage.sprite = MonoSingleton<TileData>.Inst.listSingleTileSprite[tileIndex];
        }
    }

    public void ResetTile(TileRow parent=null, int curRow = 0) 
    {
        this.parentTileRow = parent;
        this.currentRow = curRow;
        tileImage.sprite = MonoSingleton<TileData>.Inst.listLongTileSprite[MonoSingleton<PlayerDataManager>.Inst.TileIndex];
        isTargetTile = false;
        tileImage.enabled = true;
        sizeOfTile = 1;

        objGradation.SetActive(false);
        foreach(Image i in objGradation.GetComponentsInChildren<Image>()){
            i.color = white;
        }
        
        objTextEffect.SetActive(false);

        effClickLongTile.SetActive(false);

        // Markers from the tile's previous use as a long tile go back to the tile pool before
        // reuse.
        if (listLongTileSoundSpot.Count > 0) {
            foreach(GameObject i in listLongTileSoundSpot){
                PoolManager.TilePool.Despawn(i.transform);
            }
        }
        listLongTileSoundSpot.Clear();

        // Stops note playback left over from the previous use.
        if(playNote!=null) StopCoroutine(playNote);
        GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);

        // Skin indices 18 and above use the second white touch-space sprite.
        if (MonoSingleton<PlayerDataManager>.Inst.TileIndex + 1 >= 19) {
            ImageTouchSpace.sprite = SpriteWhite_Tile_2;
            ImageTouchSpaceEmpty.sprite = SpriteWhite_Tile_2;
        } else {
            ImageTouchSpace.sprite = SpriteWhite_Tile_1;
            ImageTouchSpaceEmpty.sprite = SpriteWhite_Tile_1;
        }
    }

   
      public void OnPointerDown(PointerEventData ev) {
           // Presses outside play are ignored; the parameterless overload skips this check.
           if (!MonoSingleton<GameManager>.Inst.isPlaying) return;

           OnPointerDown();
     }

     public void OnPointerDown(){
        // A hit bonus tile only hides itself and starts the jewel effect, which runs on
        // GameManager rather than on this tile; score and rows are untouched.
        if(isTargetTile && isBonusTile)
        {
            isTargetTile = false;
            tileImage.color = clear;
            MonoSingleton<GameManager>.Inst.StartCoroutine(PlayEffectBonusTile());
        } 
        else if (isTargetTile && MonoSingleton<GameManager>.Inst.IsClearRow(currentRow)) {
            if(sizeOfTile > 1) {
                PressingTile = true;
                StartCoroutine(ProcessLongTileEffect());
            }else{
                MonoSingleton<GameManager>.Inst.SetCurScore(1);
                MonoSingleton<GameManager>.Inst.SetOrgScore(1);
                StartCoroutine(PlayEffectClickTile());
            }
            // Cleared here so a later press cannot score the same tile again.
            isTargetTile = false;
            parentTileRow.DecreaseEnabledTileCount();
            parentTileRow.CheckToIncreasRow(sizeOfTile);
            // Stored so OnPointerUp can stop playback when a long tile is released.
            playNote = StartCoroutine(PlayNotes());
        } 
        else if (!isTargetTile && MonoSingleton<GameManager>.Inst.clearRow <= currentRow && !isBonusTile){
            tileImage.sprite = null;
            tileImage.color = wrongHitColor;
            // If the background sits above the failed tile, the row container is moved by that
            // distance, converted to local space, over 0.5 s.
            if (MonoSingleton<GameManager>.Inst.ImgBG.transform.position.y > transform.position.y) {
                Vector3 dist = MonoSingleton<GameManager>.Inst.ImgBG.transform.position - transform.position;
                MonoSingleton<GameManager>.Inst.tileRowContainer.transform.DOLocalMoveY(
                    MonoSingleton<GameManager>.Inst.tileRowContainer.transform.localPosition.y + transform.InverseTransformVector(dist).y, 0.5f);
            }
            StartCoroutine(ProcessTileFail(false));
            MonoSingleton<GameManager>.Inst.FailGame();
  
        }
     }
 
     public void OnPointerUp (PointerEventData ev) {
         OnPointerUp();
     }

     public void OnPointerUp(){
        // Releasing a long tile ends the fill loop on its next frame and drops notes not yet
        // played; releasing a single tile changes nothing.
        if(sizeOfTile > 1) {
            PressingTile = false;
            if(playNote!=null) StopCoroutine(playNote);
        }
     }

    private IEnumerator PlayNotes()
    {
        // Moment of the press; each note is due relative to it.
        this.PressedTime = MonoSingleton<GameManager>.Inst.currentTime;

        playedNoteIndex.Clear();
        while (notes.Count > playedNoteIndex.Count)
        {
            for (int i = 0; i < notes.Count; i++)
            {
                var firstKeyTiming = (currentRow * MonoSingleton<GameManager>.Inst.IntervalOfCreatingTime) - (MonoSingleton<GameManager>.Inst.ChangeIntervalForCurBPM(MonoSingleton<SongParser>.Inst.durationOfSong) * this.tileLoopValue);
                // A note is due once its converted offset from the tile start has passed since the
                // press, e.g. an offset of 0.5 plays 0.5 units after pressing. playedNoteIndex
                // limits each note to one play, and the coroutine ends when all have played, at
                // once if there are none.
                if (MonoSingleton<GameManager>.Inst.ChangeIntervalForCurBPM(notes[i].Time) - firstKeyTiming <= MonoSingleton<GameManager>.Inst.currentTime - this.PressedTime && !playedNoteIndex.Contains(i)) 
                {
                    SoundSFX.Play(notes[i].Key);
                    playedNoteIndex.Add(i);
                }
            }
            yield return null;
        }
    }

    private IEnumerator ProcessLongTileEffect()
    {
        // The full value, twice the length minus one, goes to the original score at press; the
        // current score later gets only what was held.
        MonoSingleton<GameManager>.Inst.SetOrgScore(sizeOfTile * 2 - 1);
        float width = GetComponent<RectTransform>().rect.width;
        float height = parentTileRow.GetComponent<RectTransform>().rect.height;
        effClickLongTile.SetActive(true);
        effClickLongTile.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        float newHeight = height;
        // Capped 30 above the full length so the step count can reach sizeOfTile.
        float maxHeight = height * sizeOfTile + 30f;
        int score = 0;

        while (PressingTile)
        {
            // Growth per frame follows GameManager's ShowingTimePerTile divided by
            // IntervalOfCreatingTime.
            newHeight += Time.deltaTime * MonoSingleton<GameManager>.Inst.ShowingTimePerTile / MonoSingleton<GameManager>.Inst.IntervalOfCreatingTime;
            newHeight = Mathf.Min(newHeight, maxHeight);
            effClickLongTile.GetComponent<RectTransform>().sizeDelta = new Vector2(width, newHeight);
            // Steps covered so far, e.g. with a row height of 100 a fill of 250 gives 2 steps and
            // score 3, and a fill of 300 on a 3-step tile reaches the full 5 and shows the success
            // display. The first pass runs before any yield, so the score is at least 1.
            int PressedTileCount = (int)(newHeight / height);
            score = PressedTileCount * 2 - 1;
            if (PressedTileCount == sizeOfTile)
            {
                objTextEffect.SetActive(true);
                objTextEffect.GetComponentInChildren<Text>().text = strPlus + score;
                tileImage.color = rightHitColor;
                effClickLongTile.SetActive(false);
                foreach(Image i in objGradation.GetComponentsInChildren<Image>()){
                    i.color = rightHitColor;
                }
                break;
            }
            yield return null;
        }
        // Runs once, after release or completion.
        MonoSingleton<GameManager>.Inst.SetCurScore(score);
    }

    public IEnumerator ProcessTileFail(bool tileOn)
    {

        // Five 0.4 s cycles. With tileOn false the tile shows, then hides, and ends hidden; with
        // true it hides, then shows, and ends visible. A long tile's gradation follows the same
        // pattern.
        for (int i = 0; i < 5; i++) {
            if(tileOn) yield return new WaitForSeconds(0.2f);
            
            tileImage.enabled = !tileOn;
            if(sizeOfTile>1) objGradation.SetActive(!tileOn);
            yield return new WaitForSeconds(0.2f);
            tileImage.enabled = tileOn;
            if(sizeOfTile>1) objGradation.SetActive(tileOn);
            if(!tileOn) yield return new WaitForSeconds(0.2f);
        }
    }

    IEnumerator PlayEffectClickTile(){
        // Waits 0.033 s before applying the hit color.
        yield return new WaitForSeconds(0.033f);
        tileImage.color = rightHitColor;
    }

    IEnumerator PlayEffectBonusTile()
    {
        SoundSFX.Play(SFXIndex.GetBonusJewel);
        effBonusTile = SpawnString.Spawn(SpawnStringType.ClickBonusTileEffect);
        effBonusTile.transform.SetParent( MonoSingleton<GameManager>.Inst.canvasScaler.transform );
        effBonusTile.transform.localScale = one;
        effBonusTile.transform.position = transform.position;

        // The flight to UIJewel starts after 0.433 s and lasts 0.5 s; the jewel is saved only
        // after it lands, and then the effect returns to the pool.
        yield return new WaitForSeconds( 0.433f );

        effBonusTile.GetComponent<RectTransform>().DOPivotY(0.5f, 0.5f).SetEase(Ease.InCubic);
        effBonusTile.transform.DOMove( MonoSingleton<GameManager>.Inst.UIJewel.transform.position, 0.5f ).SetEase(Ease.InCubic);
        effBonusTile.transform.DOScale(0.5f, 0.5f).SetEase(Ease.InCubic);

        yield return new WaitForSeconds( 0.5f );
        MonoSingleton<GameManager>.Inst.SaveJewel( 1 );
        MonoSingleton<GameManager>.Inst.PlayEffectGetJewel();
        SpawnString.Despawn(effBonusTile);
    }
}
