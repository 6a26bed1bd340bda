/*
 * Builds one tab's scrolling song list by instantiating a row prefab per song under the content
 * transform, adding one trailing prefab, and sizing content to fit. On the Music tab the rows are
 * built once in Start, and later enables hand the existing rows their indices again in child
 * order. On the Like tab every enable destroys the rows it made earlier and rebuilds them from the
 * songs' liked flags, tracking what it created in objLists.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIListMusic : MonoBehaviour
{
    public GameObject prefabItemListMusic;
    public GameObject prefabItemListMusicNew;
    public GameObject prefabItemListMusicLike;
    public RectTransform content;
    public UILobby.TabMenu tabMenu;

    /// <summary>
    /// Holds the rows and trailing prefab made by CreateLikeList so the next rebuild can destroy
    /// them; Music rows are not tracked here.
    /// </summary>
    private List<GameObject> objLists = new List<GameObject>();
    
    void Start ()
    {
        if (tabMenu == UILobby.TabMenu.Music)
        {
            CreateMusicList();
        }
        else if (tabMenu == UILobby.TabMenu.Like)
        {
            CreateLikeList();
        }

    }

    private void CreateMusicList()
    {
        int tileCount = SongData.Inst.listMusicFile.Count;

        for (int i = 0; i < tileCount; i++)
        {
            GameObject obj = Instantiate(prefabItemListMusic, content);
            ItemListMusic ilm = obj.GetComponent<ItemListMusic>();

            ilm.SetData(i, tabMenu);
        }

        Instantiate(prefabItemListMusicNew, content);

        // Each row is taken as 160 units tall, plus one slot for the trailing prefab and 40 units
        // of padding; e.g. 5 songs give (5 + 1) * 160 + 40 = 1000.
        content.sizeDelta = new Vector2(0, (tileCount + 1) * 160 + 40);
    }

    private void CreateLikeList()
    {
        for (int i = 0; i < objLists.Count; i++)
        {
            Destroy(objLists[i]);
        }
        objLists.Clear();

        int likeCount = 0;

        for (int i = 0; i < SongData.Inst.listMusic.Count; i++)
        {
            if (SongData.Inst.listMusic[i].IsLike)
            {
                GameObject obj = Instantiate(prefabItemListMusic, content);
                ItemListMusic ilm = obj.GetComponent<ItemListMusic>();

                // Passes the index into listMusic, not the row's position among liked songs, so
                // the third liked row may carry song index 7.
                ilm.SetData(i, tabMenu);
                likeCount++;

                objLists.Add(obj);
            }
        }

        objLists.Add(Instantiate(prefabItemListMusicLike, content));

        content.sizeDelta = new Vector2(0, (likeCount + 1) * 160 + 40);
    }

    private void OnEnable()
    {
        if (tabMenu == UILobby.TabMenu.Music)
        {
            int loopCount = 0;

            // loopCount follows the order returned here, so the rows made by CreateMusicList get
            // their creation indices back as long as their child order is unchanged.
            ItemListMusic[] itemListMusics = content.GetComponentsInChildren<ItemListMusic>();
            foreach (ItemListMusic item in itemListMusics)
            {
                item.SetData(loopCount, tabMenu);

                loopCount++;
            }
        }
        else if (tabMenu == UILobby.TabMenu.Like)
        {
            CreateLikeList();
        }
    }
}
