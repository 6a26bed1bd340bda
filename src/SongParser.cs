/*
 * Turns a song's JSON into tile data and answers per-step lookups during play. ParseTheSong reads
 * the header tempos and groups each track's notes into tile heads, each with its chord notes. It
 * gives each head a random row (0–3) through GetRandomRow and stores the resulting chords in
 * dicChord, keyed by head time. It also collects tier marker times and per-tier scores. During
 * play a step counter, order, is turned into a time at singleKeyDuration per step, wrapped by
 * durationOfSong, and matched against those rounded times by GetChords, GetUpgradePointOfTier and
 * IsEndOfSong. In test-tool mode the song is read from a text file and no scene is loaded.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class SongParser : MonoSingleton<SongParser>{

    public bool isTestTool;
    public InputField inputField;
    public Text feedback;

    /// <summary>
    /// Keys are head times rounded by RoundNumber; a double tile adds two chords under the same
    /// key.
    /// </summary>
    private Dictionary<double, List<Chord>> dicChord = new Dictionary<double, List<Chord>>(); // key값은 행을 지칭함. 현재 행이 아닌, 밟아야했던 행에 대한 값.
    /// <summary>
    /// Times of notes whose key ends in "-1"; they mark tier changes and are never turned into
    /// chords.
    /// </summary>
    public List<double> listUpgradePointOfTier = new List<double>();
    public float singleKeyDuration = 0.25f;
    /// <summary>
    /// Cumulative score at each tier marker, followed by three derived totals appended at the end
    /// of ParseTheSong.
    /// </summary>
    public List<int> listScoreByEachTier = new List<int>();

    public int bpm;
    public int bpmIncrementPerLoop;
    public int rushBPM;
    public int rushBPMIncrementPerLoop;
    public double durationOfSong;
    /// <summary>
    /// Number of completed passes through the song, updated as a side effect of IsEndOfSong and
    /// reset by ResetData.
    /// </summary>
    public int loop;
    public Music curMusic;

    public override void Awake()
    {
        base.Awake();
        // Kept across scene loads so the parsed data is still available after ParseTheSong loads
        // the Game scene.
        DontDestroyOnLoad(gameObject);
    }

    void Start(){
        if (isTestTool) {
            OnValueChanged ();
        }
    }


    public void OnValueChanged(){

        // Ignored during play, since parsing clears the chord data the game is reading.
        if (MonoSingleton<GameManager>.Inst.isPlaying) return;

        JSONNode json = null;

        // The file name is the input field's text plus .txt under the Resources folder in
        // Application.dataPath; without an input field nothing is read and the missing-file
        // message is shown.
        if(inputField && File.Exists(Application.dataPath + "\\Resources\\" + inputField.text + ".txt")){
            json = JSON.Parse (File.ReadAllText (Application.dataPath + "\\Resources\\" + inputField.text + ".txt"));
        }

        if (json == null) {
            if(feedback) feedback.text = "파일이 없어요.";
            return;
        } else {
            if(feedback) feedback.text = "굿!";
        }

        ParseTheSong (json);


    }

    public void ParseTheSong(TextAsset textAsset, Music music)
    {
        // Set before parsing; Tile.SetBaseData reads curMusic.Tier when tiles are set up.
        curMusic = music;
        ParseTheSong(JSON.Parse(textAsset.text));
    }

    public void ParseTheSong(JSONNode jsonData)
    {
        dicChord.Clear();
        listUpgradePointOfTier.Clear();
        listScoreByEachTier.Clear();
        // The header bpm and PPQ fields each hold comma-separated values and need at least two
        // parts; e.g. bpm "120,150" and PPQ "5,10" give bpm 120, rushBPM 150, bpmIncrementPerLoop
        // 5 and rushBPMIncrementPerLoop 10. A part that fails TryParse becomes 0.
        string bpm = jsonData["header"]["bpm"];
        string[] arrBPM = bpm.Split(',');
        string pPQ = jsonData["header"]["PPQ"];
        string[] arrPPQ = pPQ.Split(',');
        int.TryParse(arrBPM[0], out this.bpm);
        int.TryParse(arrPPQ[0], out this.bpmIncrementPerLoop);
        int.TryParse(arrBPM[1], out this.rushBPM);
        int.TryParse(arrPPQ[1], out this.rushBPMIncrementPerLoop);

        foreach (JSONNode track in jsonData["tracks"])
        {
            // Only tracks with positive duration are used; if several qualify, durationOfSong ends
            // up as the last one's and all their chords share dicChord.
            if (track["duration"].AsFloat > 0)
            {
                // One extra step is added to the length, e.g. a 30.0 track duration gives
                // durationOfSong 30.25.
                durationOfSong = RoundNumber(track["duration"].AsFloat + singleKeyDuration);

                List<Note> notes = new List<Note>();

                foreach (JSONNode noteJson in track["notes"])
                {
                    Note note = new Note();
                    // Times are rounded to three decimals here so the later dictionary and list
                    // lookups compare equal values.
                    note.SetData(noteJson["name"], RoundNumber(noteJson["time"].AsDouble), RoundNumber(noteJson["duration"].AsDouble));
                    notes.Add(note);
                }

                int score = 0;
                double key = -1;
                // A key ending in "0" starts a tile, and the notes after it up to the next such
                // key belong to it; notes before the first head are skipped.
                for (int i = 0; i < notes.Count; i++)
                {
                    if (!notes[i].Key.EndsWith("0"))
                    {
                        continue;
                    }

                    List<Note> notesForChord = new List<Note>();
                    int j;
                    for (j = i; j + 1 < notes.Count;)
                    {
                        if (notes[j + 1].Key.EndsWith("0"))
                        {
                            break;
                        }

                        // A key ending in "-1" is a tier marker: its time is remembered in key and
                        // recorded, and it adds no note to the chord.
                        if (notes[j + 1].Key.EndsWith("-1"))
                        {
                            key = notes[j + 1].Time;
                            listUpgradePointOfTier.Add(notes[j + 1].Time);
                            j++;
                        }
                        else
                        {
                            Note note = new Note();
                            note.SetData(notes[j + 1].Key, notes[j + 1].Time, notes[j + 1].Duration);
                            notesForChord.Add(note);
                            j++;
                        }

                    }

                    // Tile length in steps, e.g. a head duration of 0.75 at 0.25 per step gives 3.
                    int sizeOfTile = (int)RoundNumber(notes[i].Duration / singleKeyDuration);

                    // Heads D0 and F0 become two tiles on opposite rows, with the chord notes
                    // split at random between them; either half can end up empty.
                    bool isDoubleTile = notes[i].Key == "D0" || notes[i].Key == "F0";
                    int rowNum = GetRandomRow(isDoubleTile);

                    if (isDoubleTile)
                    {
                        List<Note> notesForChord1 = new List<Note>();
                        List<Note> notesForChord2 = new List<Note>();

                        for (int q = 0; q < notesForChord.Count; q++)
                        {
                            if (Random.Range(0, 2) == 0)
                            {
                                notesForChord1.Add(notesForChord[q]);
                            }
                            else
                            {
                                notesForChord2.Add(notesForChord[q]);
                            }

                        }
                        AddChordData(notesForChord1, notes[i].Time, sizeOfTile, rowNum, ref score);
                        // The partner row is two away with wraparound, e.g. row 3 pairs with row
                        // 1.
                        AddChordData(notesForChord2, notes[i].Time, sizeOfTile, (rowNum + 2) % 4, ref score);
                    }
                    else
                    {
                        AddChordData(notesForChord, notes[i].Time, sizeOfTile, rowNum, ref score);
                    }

                    // When a marker in this group shares the head's time, the score so far,
                    // including this tile, is recorded for that tier.
                    if (notes[i].Time == key)
                    {
                        listScoreByEachTier.Add(score);
                    }

                    // Jumps to the last note consumed, so the loop's increment lands on the next
                    // head.
                    i = j;
                }
            }
        }

        if (isTestTool)
        {
            if (feedback && listScoreByEachTier.Count != 3)
                feedback.text = "티어를 확인해주세요.";
        }

        // Three more totals come from the first and third tier scores, e.g. [10, 25, 40] gains 50,
        // 80 and 120; this needs at least three recorded tier scores.
        listScoreByEachTier.Add(listScoreByEachTier[2] + listScoreByEachTier[0]);
        listScoreByEachTier.Add(listScoreByEachTier[2] + listScoreByEachTier[2]);
        listScoreByEachTier.Add(listScoreByEachTier[2] + listScoreByEachTier[2] + listScoreByEachTier[2]);

        if (!isTestTool)
        {
            MonoSingleton<SceneControlManager>.Inst.LoadScene(SceneType.Game);
        }
    }

    void AddChordData(List<Note> notes, double key, int sizeOfTile, int row, ref int score)
    {
        // Each chord is worth twice its length minus one, e.g. 3 steps give 5, the same value Tile
        // awards for a fully held long tile.
        score += sizeOfTile * 2 - 1;
        Chord chord = new Chord();
        chord.SetData(notes, sizeOfTile, row);
        if (dicChord.ContainsKey(key))
        {
            dicChord[key].Add(chord);
        }
        else
        {
            dicChord.Add(key, new List<Chord>() { chord });
        }
    }

    /// <summary>
    /// Rows taken by the previous tile; ParseTheSong does not clear it, so it carries over between
    /// parses.
    /// </summary>
    List<int> listPrevRow = new List<int>();
    /// <summary>
    /// Picks a row (0–3) other than the previous tile's rows; for a double tile the opposite of
    /// each previous row is excluded too, so neither half reuses them. E.g. previous [1] with a
    /// double tile leaves {0, 2}. At least two rows always remain.
    /// </summary>
    int GetRandomRow(bool isDoubleTile)
    {
        List<int> rows = new List<int>() { 0, 1, 2, 3 };
        foreach (var item in listPrevRow)
        {
            rows.Remove(item);

            if (isDoubleTile)
            {
                rows.Remove((item + 2) % 4);
            }
        }

        int curRow = rows[Random.Range(0, rows.Count)];
        listPrevRow.Clear();
        listPrevRow.Add(curRow);

        if (isDoubleTile)
        {
            listPrevRow.Add((curRow + 2) % 4);
        }

        return curRow;
    }

    public bool IsEndOfSong(int order)
    {
        int curloop = this.loop;
        // Completed passes at this step, truncated, e.g. order 121 with durationOfSong 30.25 gives
        // 1; the stored loop is overwritten, so true comes only from the first call after a
        // boundary is crossed.
        this.loop = (int)((order * singleKeyDuration) / durationOfSong);
        if (curloop != this.loop)
        {
            return true;
        }
        else
        {
            return false;
        }

    }

    public List<Chord> GetChords(int order)
    {
        // The step's time within the current pass, e.g. order 125 with durationOfSong 30.25 gives
        // 1.0; null is returned when no head sits at exactly that rounded time.
        double key = RoundNumber((order * singleKeyDuration) % durationOfSong);
        if (dicChord.ContainsKey(key))
        {
            return dicChord[key];
        }

        return null;
    }

    public bool GetUpgradePointOfTier(int order)
    {
        // Same time mapping as GetChords, checked against the tier marker times.
        double key = RoundNumber((order * singleKeyDuration) % durationOfSong);
        if (listUpgradePointOfTier.Contains(key))
        {
            return true;
        }
        return false;
    }

    double RoundNumber(double num)
    {
        return System.Math.Round(num, 3);
    }

    public void ResetData()
    {
        // Only the pass count is reset; the parsed song data is kept.
        loop = 0;
    }
}
