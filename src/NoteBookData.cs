/*
 * Pairs an item key and a manual line count with a sprite loaded by key from NotebookImages.
 */
using UnityEngine;

public class NoteBookData
{
	public NoteBookData(string ik, int ml)
	{
		this.itemKey = ik;
		this.manualLines = ml;
		this.itemImage = Resources.Load<Sprite>("NotebookImages/Manual_" + ik);
	}

	public string itemKey;

	public int manualLines;

	public Sprite itemImage;
}
