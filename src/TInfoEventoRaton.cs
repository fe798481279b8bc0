/*
 * Holds what lies under the mouse cursor, namely map and world positions, sector, creature, area,
 * dummy, wall and wall hit height, and pairs it with an input event and modifier-key state.
 */
using System;
using static GlobalMembers;
using Application = UnityEngine.Device.Application;
using Object = System.Object;
using Random = UnityEngine.Random;
using Array = System.Array;
using UnityEngine.UI;
using TMPro;
using UnityEngine;

public class TDescPosicionCursor
{
    public TVector2 PosMapa;
    public TVector3 PosMundo;
    public CTransformacionMundo pTransMundo;
    public TSector pSector;
    public CBicho pBichoBajoCursor;
    public CArea pAreaBajoCursor;
    public CDummy pDummyBajoCursor;
    public TPared pPared;
    public float fZChoquePared;
    public int iEsc;
    public uint IdVVM;

    /// <summary>
    /// Clears the hits and the world position but keeps PosMapa, iEsc and IdVVM.
    /// </summary>
    public void SetInvalida()
    {
        pTransMundo = null;
        pSector = null;
        pBichoBajoCursor = null;
        pAreaBajoCursor = null;
        pDummyBajoCursor = null;
        pPared = null;
        PosMundo = TVector3.Zero;
        fZChoquePared = 0;
    }

    public bool EsValida()
    {
        // Area, wall and transform do not count here; a world position exactly at the origin with
        // nothing else set reads as invalid, the same as after SetInvalida.
        return pSector != null || PosMundo.x != 0 || PosMundo.y != 0 || PosMundo.z != 0
            || pBichoBajoCursor != null || pDummyBajoCursor != null;
    }

    /// <summary>
    /// Field-by-field copy; object references are shared with aSrc, not duplicated.
    /// </summary>
    public void CopyFrom(TDescPosicionCursor aSrc)
    {
        PosMapa = aSrc.PosMapa;
        PosMundo = aSrc.PosMundo;
        pTransMundo = aSrc.pTransMundo;
        pSector = aSrc.pSector;
        pBichoBajoCursor = aSrc.pBichoBajoCursor;
        pAreaBajoCursor = aSrc.pAreaBajoCursor;
        pDummyBajoCursor = aSrc.pDummyBajoCursor;
        pPared = aSrc.pPared;
        fZChoquePared = aSrc.fZChoquePared;
        iEsc = aSrc.iEsc;
        IdVVM = aSrc.IdVVM;
    }
}

public class TInfoEventoRaton
{
    public TEvInput pEvInput;
    public int ModifKeyState;
    public TDescPosicionCursor pDescPosCursor;
}
