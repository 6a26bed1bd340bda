using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// A row of four lanes. It counts the targets left to tap, advances the clear row when none is
/// left, fails the game when an uncleared target reaches the bottom of the canvas, and goes back to
/// the pool once it is far below the screen. Row -1 carries the start button.
/// </summary>
public class TileRow : MonoBehaviour
{
    public List<Tile> tiles;                // 레인 4개, 왼쪽부터
    public GameObject objButtonStart;
    public GameObject objButtonResume;
    public int currentRow;

    private int enabledTileCount;           // 아직 누르지 않은 타겟 수
    private int sizeOfTile = 1;             // 이 행의 가장 긴 타일 (행 단위)
    private bool isBonusRow;
    private bool isEmptied;                 // 이어하기로 비워진 행

    /// <summary>
    /// Returns the jewel tiles made; only bonus rows make any. The targets left are the chords'.
    /// </summary>
    public int SetData(List<Chord> chords, int row, bool bonus, int tileIndex)
    {
        currentRow = row;
        isBonusRow = bonus;
        isEmptied = false;
        enabledTileCount = 0;
        sizeOfTile = 1;

        objButtonStart.SetActive(row == -1);
        objButtonResume.SetActive(false);

        foreach (var tile in tiles)
            tile.ResetTile(this, row);

        if (chords != null)
        {
            foreach (var chord in chords)
            {
                tiles[chord.Row].SetNoteData(chord.Notes, true, chord.SizeOfTile, tileIndex);
                sizeOfTile = Mathf.Max(sizeOfTile, chord.SizeOfTile);
                enabledTileCount++;
            }
        }

        int jewelCount = 0;
        foreach (var tile in tiles)
            jewelCount += tile.SetBaseData(bonus);

        return jewelCount;
    }

    /// <summary>
    /// The row's y on screen is its bottom: the container's y plus its own (0 = bottom of the canvas).
    /// </summary>
    private void Update()
    {
        var gm = MonoSingleton<GameManager>.Inst;
        float height = gm.ShowingTimePerTile;
        float y = gm.tileRowContainer.localPosition.y + transform.localPosition.y;

        if (enabledTileCount > 0 && gm.isPlaying && y <= 0)
        {
            // 타겟을 놓침: 깜빡이고, 틀린 터치처럼 화면 안으로 올린 뒤 게임 실패
            foreach (var tile in tiles)
            {
                if (!tile.isTargetTile)
                    continue;

                tile.StartCoroutine(tile.ProcessTileFail(true));
                if (gm.ImgBG.transform.position.y > tile.transform.position.y)
                {
                    Vector3 dist = gm.ImgBG.transform.position - tile.transform.position;
                    gm.tileRowContainer.DOLocalMoveY(gm.tileRowContainer.localPosition.y + tile.transform.InverseTransformVector(dist).y, 0.5f);
                }
            }
            gm.FailGame();
        }
        // Rows wholly a row below the screen go back to the pool; RestartGame needs the one at clearRow.
        else if (y + sizeOfTile * height < -height && !gm.IsClearRow(currentRow))
        {
            SpawnString.Despawn(gameObject);
        }
    }

    public void DecreaseEnabledTileCount()
    {
        enabledTileCount--;
    }

    public void CheckToIncreasRow(int size)
    {
        if (enabledTileCount <= 0)
            MonoSingleton<GameManager>.Inst.IncreaseClearRow(size);
    }

    /// <summary>
    /// GameManager empties the row at clearRow before a resume; the resume button counts it as
    /// cleared.
    /// </summary>
    public void ResetEnabledTileCount()
    {
        enabledTileCount = 0;
        isEmptied = true;
    }

    public void SetResumeButton()
    {
        objButtonStart.SetActive(false);
        objButtonResume.SetActive(true);
    }

    /// <summary>
    /// The bonus time is over: the row is cleared and goes back to the pool, so the rows spawned
    /// after the rollback stand alone.
    /// </summary>
    public void ResetBonusTile()
    {
        if (!isBonusRow || !gameObject.activeSelf)
            return;

        foreach (var tile in tiles)
            tile.ResetTile();

        isBonusRow = false;
        SpawnString.Despawn(gameObject);
    }

    public void OnPressButtonStart()
    {
        objButtonStart.SetActive(false);
        MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel((int)AppEventManager.InitialLaunchFunnelSteps._05TouchedStartTile);
        MonoSingleton<GameManager>.Inst.OnPressButtonStart(GameManager.GameMode.Normal);
    }

    /// <summary>
    /// Play goes on from the chord after the emptied row, which counts as cleared with the span of
    /// the tile it held.
    /// </summary>
    public void OnPressButtonResume()
    {
        objButtonResume.SetActive(false);

        var gm = MonoSingleton<GameManager>.Inst;
        gm.OnPressButtonStart(gm.gameMode);

        foreach (Transform obj in gm.tileRowContainer)
        {
            var row = obj.GetComponent<TileRow>();
            if (row != null && row.isEmptied && gm.IsClearRow(row.currentRow))
            {
                row.isEmptied = false;
                gm.IncreaseClearRow(row.sizeOfTile);
                break;
            }
        }
    }
}
