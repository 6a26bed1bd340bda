using System.Collections.Generic;

/// <summary>
/// One target tile: its notes, its length in rows and its lane (0-3, left to right).
/// </summary>
public class Chord {
	public List<Note> Notes { get; private set; }
	public int SizeOfTile { get; private set; }
	public int Row { get; private set; }

	public void SetData(List<Note> notes, int sizeOfTile, int row) {
		Notes = notes;
		SizeOfTile = sizeOfTile;
		Row = row;
	}
}
