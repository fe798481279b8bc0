/*
 * Bitmap backed by a Unity texture entry. The first Init keeps a prefab and its entry, while the
 * second wraps a bare Texture2D in a new entry with no prefab. Width, height and hot spot are
 * copied into the base fields, so later changes to the entry never reach them.
 */
using UnityEngine;

public class CBitmapUnityTexture : CBitmap {

    private GrlPrefab m_prefab;
    private GrlPrefab.GrlEntry m_entry;

    // Funciones miembro públicas.

    public void Init(GrlPrefab aPrefab, GrlPrefab.GrlEntry anEntry) {
        this.m_prefab = aPrefab;
        this.m_entry = anEntry;
        this.m_uWidth = (uint)anEntry.m_width;
        this.m_uHeight = (uint)anEntry.m_height;
        this.m_vHotSpot.x = anEntry.m_originX;
        this.m_vHotSpot.y = anEntry.m_originY;
    }

    public void Init(Texture2D aTexture, float aWidth, float aHeight) {
        this.m_prefab = null;
        this.m_entry = new GrlPrefab.GrlEntry();
        this.m_entry.m_texture = aTexture;
        // The cast truncates the float size toward zero, so 63.9 gives 63.
        this.m_entry.m_width = (int)aWidth;
        this.m_entry.m_height = (int)aHeight;
        this.m_uWidth = (uint)this.m_entry.m_width;
        this.m_uHeight = (uint)this.m_entry.m_height;
        this.m_vHotSpot.x = this.m_entry.m_originX;
        this.m_vHotSpot.y = this.m_entry.m_originY;
    }

    public Texture2D GetTexture() {
        return this.m_entry.m_texture;
    }

    public GrlPrefab GetPrefab() {
        return this.m_prefab;
    }

    public GrlPrefab.GrlEntry GetEntry() {
        return this.m_entry;
    }
}
