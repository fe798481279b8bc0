/*
 * Adds and removes CBicho and CEnte objects in the world's lists. It keeps each bicho's list flags
 * in step with the lists it is in, and passes every successful change on to m_pGestorBichosPorEsc.
 * A bicho must first be placed with MeteBichoEnMundo, because MeteBichoEnListas, SacaBichoDeListas
 * and SentenciaBicho do nothing for a bicho that is not yet in the world; CreaBichoBoteHumo
 * follows that order. Where a failure case is visible, the int results use 0 for success and 1 for
 * failure. The file also forwards view and witness calls to their managers when those exist, gives
 * out and finds collision lines by numeric id, and gathers nearby fences, facades and selectable
 * bichos by computing obelisk data once per query and testing each candidate against it.
 */
using System.Collections.Generic;

public partial class CMundo
{
    /// <summary>
    /// Every view and witness method below checks its manager or witness field for null first, so
    /// calls made while that object is absent do nothing instead of throwing.
    /// </summary>
    public void SetPermiteActivarChivatoPorVistaInteresante(bool bPermite)
    {
        if (m_pGestorInfoUtilPlayer != null)
        {
            m_pGestorInfoUtilPlayer.SetPermiteActivarChivatoPorVistaInteresante(bPermite);
        }
    }

    public void AlemanVistaInteresante(CBicho pBicho)
    {
        if (m_pGestorInfoUtilPlayer != null)
        {
            m_pGestorInfoUtilPlayer.RegisterView(pBicho);
        }
    }

    /// <summary>
    /// Differs from DesactivaVistaInteresanteALoBestia only in the flag it passes: this one sends
    /// bPetarSiNoRegistrado true, the other sends false.
    /// </summary>
    public void AlemanVistaNoInteresante(CBicho pBicho)
    {
        if (m_pGestorInfoUtilPlayer != null)
        {
            m_pGestorInfoUtilPlayer.UnRegisterView(pBicho, bPetarSiNoRegistrado: true);
        }
    }

    public void DesactivaVistaInteresanteALoBestia(CBicho pBicho)
    {
        if (m_pGestorInfoUtilPlayer != null)
        {
            m_pGestorInfoUtilPlayer.UnRegisterView(pBicho, bPetarSiNoRegistrado: false);
        }
    }

    /// <summary>
    /// The witness is activated before its position and sector are set. The info manager is then
    /// told NoVerNinguno, even if there is no witness object.
    /// </summary>
    public void ActivaTestigo(TVector3 Pos, TSector pSector)
    {
        if (m_pTestigoVistas != null)
        {
            m_pTestigoVistas.Activa();
            m_pTestigoVistas.SetPos(Pos, pSector);
        }
        if (m_pGestorInfoUtilPlayer != null)
        {
            m_pGestorInfoUtilPlayer.NoVerNinguno();
        }
    }

    public void DesactivaTestigo()
    {
        if (m_pTestigoVistas != null)
        {
            m_pTestigoVistas.DesActiva();
        }
    }

    public void TestigoVisto(CBicho pBicho)
    {
        if (m_pTestigoVistas != null)
        {
            m_pTestigoVistas.TeHeVisto(pBicho);
        }
    }

    /// <summary>
    /// Pos and pSector are written only when the witness exists and reports itself active.
    /// Otherwise they keep whatever the caller passed in, and the result is false.
    /// </summary>
    public bool GetTestigoStatus(ref TVector3 Pos, ref TSector pSector)
    {
        bool result = false;
        if (m_pTestigoVistas != null)
        {
            result = m_pTestigoVistas.IsActivo();
            if (result)
            {
                Pos = m_pTestigoVistas.GetPos();
                pSector = m_pTestigoVistas.GetSector();
            }
        }
        return result;
    }

    /// <summary>
    /// Builds a smoke-canister bicho step by step. It returns null only when CBicho.Init fails. If
    /// the behaviour component's Init fails, it returns the bicho already placed and positioned but
    /// never put into the world or its lists.
    /// </summary>
    public CBicho CreaBichoBoteHumo(TVector3 vPos, TSector pSec, TAngulo Angulo)
    {
        CBicho pBoteHumo = new CBicho();
        if (pBoteHumo != null)
        {
            CToken cToken = new CToken();
            // The automatic name creator writes a generated name based on "BOTE_DE_HUMO" into
            // cToken, and that string becomes the bicho's name in Init.
            GetCreadorNombresAutomatico().GetName(cToken, "BOTE_DE_HUMO");
            if (pBoteHumo.Init(cToken.GetString(), "NEUTRAL", null, null) != 0)
            {
                pBoteHumo = null;
                return pBoteHumo;
            }
            // The scenario index comes from the sector, so the bicho's scenario and its sector
            // agree.
            pBoteHumo.SetEscenario(pSec.GetIndiceEscenario());
            pBoteHumo.SetPos(vPos);
            pBoteHumo.SetSector(pSec);
            pBoteHumo.SetAngulo(Angulo);
            CComporBoteHumo cComporBoteHumo = new CComporBoteHumo();
            if (cComporBoteHumo != null)
            {
                if (cComporBoteHumo.Init() != 0)
                {
                    cComporBoteHumo = null;
                    return pBoteHumo;
                }
                // The component is attached before its animation is set up, so the animation can
                // read the bicho's scenario and pose.
                pBoteHumo.PonCompor(cComporBoteHumo);
                int iOk = 1;
                // Only when this Init result differs from 1 are the animation's position and angle
                // copied from the bicho.
                if (cComporBoteHumo.m_Anim.Init(pBoteHumo.m_nEscenario, 5f, 5f, "BOMBAHUMO.AN2") != 1)
                {
                    cComporBoteHumo.m_Anim.SetPosicion(pBoteHumo.m_DescPos.Posicion, -1);
                    cComporBoteHumo.m_Anim.SetAngulo(pBoteHumo.GetAngulo());
                }
                if (iOk != 0)
                {
                    // PostInit runs before insertion, and MeteBichoEnMundo must come before
                    // MeteBichoEnListas, which skips any bicho not yet in the world. 64u is bit
                    // 0x40, the executable list.
                    pBoteHumo.PostInit();
                    Globals.g_pMundo.MeteBichoEnMundo(pBoteHumo);
                    Globals.g_pMundo.MeteBichoEnListas(pBoteHumo, 64u);
                    // The launch info carries the bicho's angle, position and sector at creation.
                    // It goes out as message 258 only after the bicho is in the world and on the
                    // executable list.
                    TInfoBoteHumo cInfo = new TInfoBoteHumo();
                    cInfo.AnguloLanzamiento.CopyFrom(pBoteHumo.GetAngulo());
                    cInfo.PosicionI = pBoteHumo.m_DescPos.Posicion;
                    cInfo.pSectorI = pBoteHumo.GetSector();
                    pBoteHumo.RecibeMensaje(258, cInfo);
                }
            }
        }
        return pBoteHumo;
    }

    public void EnviaMensajeDiferido(CReceptorMensajes pReceptor, int iCodigo, object objParam)
    {
        m_Buzon.EnviaMensajeDiferido(pReceptor, iCodigo, objParam);
    }

    /// <summary>
    /// Returns 1 for a null bicho or one already in the world. Otherwise it takes
    /// MeteBichoEnLista's result. World flag 1 is set whatever that result is, but the per-scenario
    /// manager is told only when the result is 0.
    /// </summary>
    public int MeteBichoEnMundo(CBicho pElBicho)
    {
        int result;
        if (pElBicho != null && !pElBicho.EstaEnMundo())
        {
            result = MeteBichoEnLista(pElBicho, m_Bichos);
            pElBicho.GetEstadoEnMundo().ActivaFlagsMundo(1);
            if (result == 0)
            {
                m_pGestorBichosPorEsc.MeteBichoEnListaMundo(pElBicho);
            }
        }
        else
        {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Same guard as MeteBichoEnMundo for entities. Flag 1 is set after the list insert, and there
    /// is no per-scenario manager step here.
    /// </summary>
    public int MeteEnteEnMundo(CEnte pElEnte)
    {
        int result;
        if (pElEnte != null && !pElEnte.EstaEnMundo())
        {
            result = MeteEnteEnLista(pElEnte, m_Entes);
            pElEnte.GetEstadoEnMundo().ActivaFlagsMundo(1);
        }
        else
        {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Always returns 0, whatever Inserta does.
    /// </summary>
    public int MeteParticulaEnMundo(CVisualParticleSystem pVisualParticleSystem)
    {
        int result = 0;
        m_Particulas.Inserta(pVisualParticleSystem);
        return result;
    }

    /// <summary>
    /// Maps the list's boolean Inserta result onto the 0-success/1-failure code. MeteEfectoEnMundo
    /// does the same for effects.
    /// </summary>
    public int MeteBalaEnMundo(CBala pBala)
    {
        int result = 1;
        if (m_Balas.Inserta(pBala))
        {
            result = 0;
        }
        return result;
    }

    public int MeteEfectoEnMundo(CEfecto pEfecto)
    {
        int result = 1;
        if (m_Efectos.Inserta(pEfecto))
        {
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Each bit of uListas picks one list: 1 selectable, 2 preferred-selectable, 4 visible, 8
    /// collidable, 0x10 occluder, 0x20 dodgeable, 0x40 executable, 0x80 flashable world object,
    /// 0x100 flashable enemy. A list is joined only if the bicho's flags did not already show it,
    /// so repeated calls add no duplicates. The result is 0 when at least one list was newly
    /// joined. Example: uListas 0x44 with flags 0x04 joins only the executable list and returns 0.
    /// </summary>
    public int MeteBichoEnListas(CBicho pElBicho, uint uListas, bool bComunicaErrorSoloEnProcesoDeCarga = true)
    {
        int result = 1;
        if (pElBicho != null && pElBicho.EstaEnMundo())
        {
            // The flags are read once here. Every check below compares against this snapshot, not
            // against flags updated earlier in the same call.
            uint flagsListas = pElBicho.GetFlagsListas();
            if ((uListas & 8) != 0 && (flagsListas & 8) == 0)
            {
                MeteBichoEnLista(pElBicho, m_BichosChocables);
                pElBicho.GetEstadoListas().MeteEnListas(8);
                result = 0;
            }
            if ((uListas & 0x10) != 0 && (flagsListas & 0x10) == 0)
            {
                MeteBichoEnLista(pElBicho, m_BichosOclusores);
                pElBicho.GetEstadoListas().MeteEnListas(16);
                result = 0;
            }
            if ((uListas & 4) != 0 && (flagsListas & 4) == 0)
            {
                MeteBichoEnLista(pElBicho, m_BichosVisibles);
                pElBicho.GetEstadoListas().MeteEnListas(4);
                result = 0;
            }
            if ((uListas & 1) != 0 && (flagsListas & 1) == 0)
            {
                MeteBichoEnLista(pElBicho, m_BichosSeleccionables);
                pElBicho.GetEstadoListas().MeteEnListas(1);
                result = 0;
            }
            if ((uListas & 2) != 0 && (flagsListas & 2) == 0)
            {
                MeteBichoEnLista(pElBicho, m_BichosSelecPref);
                pElBicho.GetEstadoListas().MeteEnListas(2);
                result = 0;
            }
            // Dodgeable bichos are also reported to the wall-segment creator, which keeps its own
            // record of them.
            if ((uListas & 0x20) != 0 && (flagsListas & 0x20) == 0)
            {
                MeteBichoEnLista(pElBicho, m_BichosEsquivables);
                pElBicho.GetEstadoListas().MeteEnListas(32);
                m_pCreadorTramosPared.NotificaNuevoEsquivable(pElBicho);
                result = 0;
            }
            if ((uListas & 0x40) != 0 && (flagsListas & 0x40) == 0)
            {
                MeteBichoEnLista(pElBicho, m_BichosEjecutables);
                pElBicho.GetEstadoListas().MeteEnListas(64);
                result = 0;
            }
            // By the flags read on entry, a bicho already in one flashable list is not added to
            // the other. Joining either list turns off the selection-zone silhouette.
            if ((uListas & 0x80) != 0 && (flagsListas & 0x80) == 0 && (flagsListas & 0x100) == 0)
            {
                MeteBichoEnLista(pElBicho, m_BichosFlasheables_ObjetosMundo);
                pElBicho.GetEstadoListas().MeteEnListas(128);
                pElBicho.Anim_SetUsaSilueta(bUsarZonaSeleccion: false);
                result = 0;
            }
            if ((uListas & 0x100) != 0 && (flagsListas & 0x100) == 0 && (flagsListas & 0x80) == 0)
            {
                MeteBichoEnLista(pElBicho, m_BichosFlasheables_Enemigos);
                pElBicho.GetEstadoListas().MeteEnListas(256);
                pElBicho.Anim_SetUsaSilueta(bUsarZonaSeleccion: false);
                result = 0;
            }
            // The full uListas mask is passed on, not just the bits that were actually new.
            if (result == 0)
            {
                m_pGestorBichosPorEsc.MeteBichoEnListas(pElBicho, uListas);
            }
        }
        return result;
    }

    /// <summary>
    /// Mirrors MeteBichoEnListas: a list is left only if the bicho's flags show membership, and the
    /// result is 0 when something was removed. Leaving a flashable list also clears the silhouette
    /// at once and runs it so the change shows.
    /// </summary>
    public int SacaBichoDeListas(CBicho pElBicho, uint uListas, bool bComunicaErrorSoloEnProcesoDeCarga = true)
    {
        int result = 1;
        if (pElBicho != null && pElBicho.EstaEnMundo())
        {
            uint flagsListas = pElBicho.GetFlagsListas();
            if ((uListas & 8) != 0 && (flagsListas & 8) != 0)
            {
                SacaBichoDeLista(pElBicho, m_BichosChocables);
                pElBicho.GetEstadoListas().SacaDeListas(8);
                result = 0;
            }
            if ((uListas & 0x10) != 0 && (flagsListas & 0x10) != 0)
            {
                SacaBichoDeLista(pElBicho, m_BichosOclusores);
                pElBicho.GetEstadoListas().SacaDeListas(16);
                result = 0;
            }
            if ((uListas & 4) != 0 && (flagsListas & 4) != 0)
            {
                SacaBichoDeLista(pElBicho, m_BichosVisibles);
                pElBicho.GetEstadoListas().SacaDeListas(4);
                result = 0;
            }
            if ((uListas & 1) != 0 && (flagsListas & 1) != 0)
            {
                SacaBichoDeLista(pElBicho, m_BichosSeleccionables);
                pElBicho.GetEstadoListas().SacaDeListas(1);
                result = 0;
            }
            if ((uListas & 2) != 0 && (flagsListas & 2) != 0)
            {
                SacaBichoDeLista(pElBicho, m_BichosSelecPref);
                pElBicho.GetEstadoListas().SacaDeListas(2);
                result = 0;
            }
            // The wall-segment creator is told about the removal so it stops treating this bicho
            // as dodgeable.
            if ((uListas & 0x20) != 0 && (flagsListas & 0x20) != 0)
            {
                SacaBichoDeLista(pElBicho, m_BichosEsquivables);
                pElBicho.GetEstadoListas().SacaDeListas(32);
                m_pCreadorTramosPared.NotificaEliminacionEsquivable(pElBicho);
                result = 0;
            }
            if ((uListas & 0x40) != 0 && (flagsListas & 0x40) != 0)
            {
                SacaBichoDeLista(pElBicho, m_BichosEjecutables);
                pElBicho.GetEstadoListas().SacaDeListas(64);
                result = 0;
            }
            if ((uListas & 0x80) != 0 && (flagsListas & 0x80) != 0)
            {
                SacaBichoDeLista(pElBicho, m_BichosFlasheables_ObjetosMundo);
                pElBicho.GetEstadoListas().SacaDeListas(128);
                pElBicho.Anim_ActivaSilueta(TipoSiluetaAnimador.SILUETA_NINGUNA_INSTANTANEA);
                pElBicho.RunSilueta();
                result = 0;
            }
            if ((uListas & 0x100) != 0 && (flagsListas & 0x100) != 0)
            {
                SacaBichoDeLista(pElBicho, m_BichosFlasheables_Enemigos);
                pElBicho.GetEstadoListas().SacaDeListas(256);
                pElBicho.Anim_ActivaSilueta(TipoSiluetaAnimador.SILUETA_NINGUNA_INSTANTANEA);
                pElBicho.RunSilueta();
                result = 0;
            }
            // A bicho in the world that sits in no list still counts as success, so the
            // per-scenario manager is told even though nothing was removed here.
            if (flagsListas == 0)
            {
                result = 0;
            }
            if (result == 0)
            {
                m_pGestorBichosPorEsc.SacaBichoDeListas(pElBicho, uListas);
            }
        }
        return result;
    }

    /// <summary>
    /// The side and animator lists do not touch the bicho's list flags or the per-scenario manager.
    /// Their result is whatever MeteBichoEnLista or SacaBichoDeLista return.
    /// </summary>
    public int MeteBichoEnListaBandoAliado(CBicho pElBicho)
    {
        return MeteBichoEnLista(pElBicho, m_BichosBandoAliado);
    }

    public int SacaBichoDeListaBandoAliado(CBicho pElBicho)
    {
        return SacaBichoDeLista(pElBicho, m_BichosBandoAliado);
    }

    public int MeteBichoEnListaBandoAleman(CBicho pElBicho)
    {
        return MeteBichoEnLista(pElBicho, m_BichosBandoAleman);
    }

    public int SacaBichoDeListaBandoAleman(CBicho pElBicho)
    {
        return SacaBichoDeLista(pElBicho, m_BichosBandoAleman);
    }

    public int MeteBichoEnListaConAnimador(CBicho pElBicho)
    {
        return MeteBichoEnLista(pElBicho, m_BichosConAnimador);
    }

    public int SacaBichoDeListaConAnimador(CBicho pElBicho)
    {
        return SacaBichoDeLista(pElBicho, m_BichosConAnimador);
    }

    /// <summary>
    /// Flag 4 is set on the special volume before the wall-segment creator is notified. Removal
    /// clears it first, in the same order.
    /// </summary>
    public void NotificaNuevoVolEspEsquivable(TVolColEspecial pVolEsp)
    {
        pVolEsp.SetFlags(4u);
        m_pCreadorTramosPared.NotificaNuevoEsquivable(pVolEsp);
    }

    public void NotificaEliminacionVolEspEsquivable(TVolColEspecial pVolEsp)
    {
        pVolEsp.ClrFlags(4u);
        m_pCreadorTramosPared.NotificaEliminacionEsquivable(pVolEsp);
    }

    public void NotificaBichoCambiaEscenario(CBicho pBicho, int iNuevoEsc)
    {
        m_pGestorBichosPorEsc.NotificaBichoCambiaEscenario(pBicho, iNuevoEsc);
    }

    public void HazBichoInteresanteParaEjecucion(CBicho pBicho)
    {
        m_pGestorBichosPorEsc.HazBichoInteresante(pBicho);
    }

    public void HazBichoNoInteresanteParaEjecucion(CBicho pBicho)
    {
        m_pGestorBichosPorEsc.HazBichoNoInteresante(pBicho);
    }

    /// <summary>
    /// Only a bicho already in the world can be sentenced. It goes onto the sentenced list and gets
    /// world flag 4; SentenciaEnte adds to its list but sets no flag.
    /// </summary>
    public int SentenciaBicho(CBicho pBicho)
    {
        int result;
        if (pBicho != null && pBicho.EstaEnMundo())
        {
            result = MeteBichoEnLista(pBicho, m_BichosSentenciados);
            pBicho.GetEstadoEnMundo().ActivaFlagsMundo(4);
        }
        else
        {
            result = 1;
        }
        return result;
    }

    public int SentenciaEnte(CEnte pEnte)
    {
        int result;
        if (pEnte != null && pEnte.EstaEnMundo())
        {
            result = MeteEnteEnLista(pEnte, m_EntesSentenciados);
        }
        else
        {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// These getters return the world's own list fields, not copies built here.
    /// </summary>
    public CLinkedListPtrPlus<CBicho> GetListaBichos()
    {
        return m_Bichos;
    }

    public CLinkedListPtr<CEnte> GetListaEntes()
    {
        return m_Entes;
    }

    public CLinkedListPtr<CVisualParticleSystem> GetListaParticulas()
    {
        return m_Particulas;
    }

    public CLinkedListPtr<CBala> GetListaBalas()
    {
        return m_Balas;
    }

    public CLinkedListPtr<CEfecto> GetListaEfectos()
    {
        return m_Efectos;
    }

    public CLinkedListPtrPlus<CBicho> GetListaBichosBandoAleman()
    {
        return m_BichosBandoAleman;
    }

    public CLinkedListPtrPlus<CBicho> GetListaBichosBandoAliado()
    {
        return m_BichosBandoAliado;
    }

    public CLinkedListPtrPlus<CBicho> GetListaBichosConAnimador()
    {
        return m_BichosConAnimador;
    }

    public CLinkedListPtrPlus<CBicho> GetListaBichosEjecutables()
    {
        return m_BichosEjecutables;
    }

    public CLinkedListPtrPlus<CBicho> GetListaBichosVisibles()
    {
        return m_BichosVisibles;
    }

    public CLinkedListPtrPlus<CBicho> GetListaBichosSeleccionables()
    {
        return m_BichosSeleccionables;
    }

    public CLinkedListPtrPlus<CBicho> GetListaBichosSelecPref()
    {
        return m_BichosSelecPref;
    }

    public CLinkedListPtrPlus<CBicho> GetListaBichosChocables()
    {
        return m_BichosChocables;
    }

    public CLinkedListPtrPlus<CBicho> GetListaBichosOclusores()
    {
        return m_BichosOclusores;
    }

    public CLinkedListPtrPlus<CBicho> GetListaBichosEsquivables()
    {
        return m_BichosEsquivables;
    }

    public CLinkedListPtrPlus<CBicho> GetListaBichosFlasheables_ObjetosMundo()
    {
        return m_BichosFlasheables_ObjetosMundo;
    }

    public CLinkedListPtrPlus<CBicho> GetListaBichosFlasheables_Enemigos()
    {
        return m_BichosFlasheables_Enemigos;
    }

    public CLinkedListPtrPlus<CBicho> GetListaBichosFlasheables_Adicionales()
    {
        return m_BichosFlasheables_Adicionales;
    }

    /// <summary>
    /// EstaInsertado is checked first, so the extra flashable list holds a bicho at most once
    /// through this method. The result is always 0.
    /// </summary>
    public int MeteBichoEnListaFlasheableAdicional(CBicho pBicho)
    {
        int result = 0;
        if (!m_BichosFlasheables_Adicionales.EstaInsertado(pBicho))
        {
            m_BichosFlasheables_Adicionales.Inserta(pBicho);
        }
        return result;
    }

    /// <summary>
    /// Counts every node holding pBicho, then calls Saca that many times, so each occurrence is
    /// removed. The count is taken before removing so the walk never runs over nodes being
    /// unlinked. A bicho not in the list is a no-op returning 0.
    /// </summary>
    public int SacaBichoDeListaFlasheableAdicional(CBicho pBicho)
    {
        int result = 0;
        uint occurrences = 0u;
        for (LinkedListNode<CBicho> linkedListNode = m_BichosFlasheables_Adicionales.realList.First; linkedListNode != null; linkedListNode = linkedListNode.Next)
        {
            if (pBicho == linkedListNode.Value)
            {
                occurrences++;
            }
        }
        for (uint i = 0u; i < occurrences; i++)
        {
            m_BichosFlasheables_Adicionales.Saca(pBicho);
        }
        return result;
    }

    public CDetectorColisiones GetDetectorColisiones()
    {
        return m_pDetectorColisiones;
    }

    public CGestorBichosPorEsc GetGestorBichosPorEsc()
    {
        return m_pGestorBichosPorEsc;
    }

    public CDynamicSet<CLineaColision> GetLineasColision()
    {
        return m_LineasColision;
    }

    /// <summary>
    /// Removes every line whose id equals uID, calling End on each before taking it out of the set.
    /// Always returns 0, whether or not any line matched.
    /// </summary>
    public int EliminarLineaColisionDeMundo(uint uID)
    {
        CLineaColision cLineaColision = null;
        CDynamicSet<CLineaColision> lineasColision = GetLineasColision();
        CLineaColision[] paElementos = lineasColision.m_paElementos;
        int count = lineasColision.Cuenta();
        int index = 0;
        // cLineaColision is never assigned inside the loop, so the loop runs until index reaches
        // count rather than stopping at the first match.
        while (index < count && cLineaColision == null)
        {
            CLineaColision cLinea = paElementos[index];
            if (cLinea != null && cLinea.GetId() == uID)
            {
                cLinea.End();
                // After a removal, index is not advanced and count drops by one, so whatever the
                // set now stores at that slot is checked next.
                lineasColision.RemoveIndex(index, false);
                count--;
            }
            else
            {
                index++;
            }
        }
        return 0;
    }

    /// <summary>
    /// The new id is one more than the largest id in the set, or 0 when the set is empty or holds
    /// only nulls. Example: ids 0, 3 and 7 give 8. Gaps left by removed lines are never reused. If
    /// the largest id is uint.MaxValue, the sum wraps to 0 in C#'s default unchecked context.
    /// </summary>
    public uint InsertarLineaColisionEnMundo()
    {
        CLineaColision[] paElementos = GetLineasColision().m_paElementos;
        int count = GetLineasColision().Cuenta();
        uint newId = 0u;
        for (int i = 0; i < count; i++)
        {
            CLineaColision cLineaColision = paElementos[i];
            if (cLineaColision != null && cLineaColision.GetId() >= newId)
            {
                newId = cLineaColision.GetId() + 1;
            }
        }
        CLineaColision cLineaNueva = new CLineaColision();
        cLineaNueva.Init(newId);
        GetLineasColision().Inserta(cLineaNueva);
        return cLineaNueva.GetId();
    }

    /// <summary>
    /// Same id choice as InsertarLineaColisionEnMundo, but returns the new line object instead of
    /// its id.
    /// </summary>
    public CLineaColision InsertarLineaColisionEnMundoYDevolver()
    {
        CLineaColision[] paElementos = GetLineasColision().m_paElementos;
        int count = GetLineasColision().Cuenta();
        uint newId = 0u;
        for (int i = 0; i < count; i++)
        {
            CLineaColision cLineaColision = paElementos[i];
            if (cLineaColision != null && cLineaColision.GetId() >= newId)
            {
                newId = cLineaColision.GetId() + 1;
            }
        }
        CLineaColision cLineaNueva = new CLineaColision();
        cLineaNueva.Init(newId);
        GetLineasColision().Inserta(cLineaNueva);
        return cLineaNueva;
    }

    /// <summary>
    /// A linear scan that stops at the first line with a matching id. It returns null when none
    /// matches; null slots are skipped.
    /// </summary>
    public CLineaColision BuscaLineaColisionDeMundo(uint uID)
    {
        CLineaColision[] paElementos = GetLineasColision().m_paElementos;
        int count = GetLineasColision().Cuenta();
        CLineaColision result = null;
        for (int i = 0; i < count && result == null; i++)
        {
            CLineaColision cLineaColision = paElementos[i];
            if (cLineaColision != null && cLineaColision.GetId() == uID)
            {
                result = cLineaColision;
            }
        }
        return result;
    }

    public CLinkedListPtr<CArea> GetListaAreas()
    {
        return m_ListaAreas;
    }

    /// <summary>
    /// The obelisk data is computed once from the bicho's position and angle, then reused for every
    /// fence of the bicho's scenario. A fence is kept only if it is non-null, reachable from the
    /// bicho's height and inside the obelisk within fDistMaxima; then its access point is worked
    /// out with 12f. Results are appended without clearing the caller's list.
    /// </summary>
    public void GetVallasInteresantesCercanas(FastList<TVallaInteresante> pListaVallasInteresantes, TDescriptorPosicion PosicionBicho, TAngulo Angulo, float fDistMaxima)
    {
        TVector2 Pc = default(TVector2);
        TVector2 Pe = default(TVector2);
        TVector2 Pd = default(TVector2);
        TVector2 d = default(TVector2);
        TVector2 CosPe2xCosPd2 = default(TVector2);
        TVector2 SenPe2xSenPd2 = default(TVector2);
        int indiceEscenario = PosicionBicho.pSector.GetIndiceEscenario();
        ElementosInteresantes.EI_PrecalculaDatosObelisco(PosicionBicho.Posicion, Angulo, ref Pc, ref Pe, ref Pd, ref d, ref CosPe2xCosPd2, ref SenPe2xSenPd2);
        for (LinkedListNode<CBicho> linkedListNode = Misc.GetListaVallasEscenario(indiceEscenario).realList.First; linkedListNode != null; linkedListNode = linkedListNode.Next)
        {
            CBicho pValla = linkedListNode.Value;
            if (pValla != null && ElementosInteresantes.EI_VallaAccesibleDesdeMiAltura(PosicionBicho.Posicion, pValla) && ElementosInteresantes.EI_EstaVallaDentroObelisto(PosicionBicho.Posicion, pValla, fDistMaxima, ref Pc, ref Pe, ref Pd, ref d, ref CosPe2xCosPd2, ref SenPe2xSenPd2))
            {
                TVallaInteresante tVallaInteresante = new TVallaInteresante();
                tVallaInteresante.pValla = pValla;
                ElementosInteresantes.EI_CalculaPuntoAccesoValla(PosicionBicho.Posicion, PosicionBicho.pSector, 12f, pValla, tVallaInteresante);
                pListaVallasInteresantes.Add(tVallaInteresante);
            }
        }
    }

    /// <summary>
    /// Same filter and access-point step as the FastList overload; only the output container
    /// differs.
    /// </summary>
    public void GetVallasInteresantesCercanas(CLinkedList<TVallaInteresante> pListaVallasInteresantes, TDescriptorPosicion PosicionBicho, TAngulo Angulo, float fDistMaxima)
    {
        TVector2 Pc = default(TVector2);
        TVector2 Pe = default(TVector2);
        TVector2 Pd = default(TVector2);
        TVector2 d = default(TVector2);
        TVector2 CosPe2xCosPd2 = default(TVector2);
        TVector2 SenPe2xSenPd2 = default(TVector2);
        int indiceEscenario = PosicionBicho.pSector.GetIndiceEscenario();
        ElementosInteresantes.EI_PrecalculaDatosObelisco(PosicionBicho.Posicion, Angulo, ref Pc, ref Pe, ref Pd, ref d, ref CosPe2xCosPd2, ref SenPe2xSenPd2);
        for (LinkedListNode<CBicho> linkedListNode = Misc.GetListaVallasEscenario(indiceEscenario).realList.First; linkedListNode != null; linkedListNode = linkedListNode.Next)
        {
            CBicho pValla = linkedListNode.Value;
            if (pValla != null && ElementosInteresantes.EI_VallaAccesibleDesdeMiAltura(PosicionBicho.Posicion, pValla) && ElementosInteresantes.EI_EstaVallaDentroObelisto(PosicionBicho.Posicion, pValla, fDistMaxima, ref Pc, ref Pe, ref Pd, ref d, ref CosPe2xCosPd2, ref SenPe2xSenPd2))
            {
                TVallaInteresante tVallaInteresante = new TVallaInteresante();
                tVallaInteresante.pValla = pValla;
                ElementosInteresantes.EI_CalculaPuntoAccesoValla(PosicionBicho.Posicion, PosicionBicho.pSector, 12f, pValla, tVallaInteresante);
                pListaVallasInteresantes.Inserta(tVallaInteresante);
            }
        }
    }

    /// <summary>
    /// Unlike fences, facades come from one world-wide list, so each one is filtered by its
    /// scenario index before the obelisk test. The access point uses 12f for both of its size
    /// arguments.
    /// </summary>
    public void GetFachadasInteresantesCercanas(FastList<TFachadaInteresante> pListaFachadasInteresantes, TDescriptorPosicion PosicionBicho, TAngulo Angulo, float fDistMaxima)
    {
        TVector2 Pc = default(TVector2);
        TVector2 Pe = default(TVector2);
        TVector2 Pd = default(TVector2);
        TVector2 d = default(TVector2);
        TVector2 CosPe2xCosPd2 = default(TVector2);
        TVector2 SenPe2xSenPd2 = default(TVector2);
        uint indiceEscenario = (uint)PosicionBicho.pSector.GetIndiceEscenario();
        ElementosInteresantes.EI_PrecalculaDatosObelisco(PosicionBicho.Posicion, Angulo, ref Pc, ref Pe, ref Pd, ref d, ref CosPe2xCosPd2, ref SenPe2xSenPd2);
        for (LinkedListNode<CFachada> linkedListNode = m_ListaFachadas.realList.First; linkedListNode != null; linkedListNode = linkedListNode.Next)
        {
            CFachada pFachada = linkedListNode.Value;
            if (pFachada != null && pFachada.GetEscenario() == indiceEscenario && ElementosInteresantes.EI_EstaFachadaDentroObelisto(PosicionBicho.Posicion, pFachada, fDistMaxima, ref Pc, ref Pe, ref Pd, ref d, ref CosPe2xCosPd2, ref SenPe2xSenPd2))
            {
                TFachadaInteresante tFachadaInteresante = new TFachadaInteresante();
                tFachadaInteresante.pFachada = pFachada;
                ElementosInteresantes.EI_CalculaPuntoAccesoFachada(PosicionBicho.Posicion, PosicionBicho.pSector, 12f, 12f, pFachada, tFachadaInteresante);
                pListaFachadasInteresantes.Add(tFachadaInteresante);
            }
        }
    }

    /// <summary>
    /// Same filter as the FastList facade overload, inserting into a CLinkedList instead.
    /// </summary>
    public void GetFachadasInteresantesCercanas(CLinkedList<TFachadaInteresante> pListaFachadasInteresantes, TDescriptorPosicion PosicionBicho, TAngulo Angulo, float fDistMaxima)
    {
        TVector2 Pc = default(TVector2);
        TVector2 Pe = default(TVector2);
        TVector2 Pd = default(TVector2);
        TVector2 d = default(TVector2);
        TVector2 CosPe2xCosPd2 = default(TVector2);
        TVector2 SenPe2xSenPd2 = default(TVector2);
        uint indiceEscenario = (uint)PosicionBicho.pSector.GetIndiceEscenario();
        ElementosInteresantes.EI_PrecalculaDatosObelisco(PosicionBicho.Posicion, Angulo, ref Pc, ref Pe, ref Pd, ref d, ref CosPe2xCosPd2, ref SenPe2xSenPd2);
        for (LinkedListNode<CFachada> linkedListNode = m_ListaFachadas.realList.First; linkedListNode != null; linkedListNode = linkedListNode.Next)
        {
            CFachada pFachada = linkedListNode.Value;
            if (pFachada != null && pFachada.GetEscenario() == indiceEscenario && ElementosInteresantes.EI_EstaFachadaDentroObelisto(PosicionBicho.Posicion, pFachada, fDistMaxima, ref Pc, ref Pe, ref Pd, ref d, ref CosPe2xCosPd2, ref SenPe2xSenPd2))
            {
                TFachadaInteresante tFachadaInteresante = new TFachadaInteresante();
                tFachadaInteresante.pFachada = pFachada;
                ElementosInteresantes.EI_CalculaPuntoAccesoFachada(PosicionBicho.Posicion, PosicionBicho.pSector, 12f, 12f, pFachada, tFachadaInteresante);
                pListaFachadasInteresantes.Inserta(tFachadaInteresante);
            }
        }
    }

    /// <summary>
    /// Uses squared distance to avoid a square root; the comparison is strict. Example: _fMaxDist
    /// 10 gives 100, so a bicho 9 away (81) passes and one exactly 10 away does not. A candidate
    /// must share pBichoSel's scenario and match at least one of the cursor, use or pick-up masks.
    /// It must also lie in the obelisk or in pBichoSel's handling area.
    /// </summary>
    public void GetBichosInteresantesCercanos(FastList<CBicho> outputList, CBicho pBichoSel, float _fMaxDist, CFlags FlagsCursor, CFlags FlagsUsar, CFlags FlagsCoger)
    {
        float fMaxDist2 = _fMaxDist * _fMaxDist;
        TVector2 Pc = default(TVector2);
        TVector2 Pe = default(TVector2);
        TVector2 Pd = default(TVector2);
        TVector2 d = default(TVector2);
        TVector2 CosPe2xCosPd2 = default(TVector2);
        TVector2 SenPe2xSenPd2 = default(TVector2);
        ElementosInteresantes.EI_PrecalculaDatosObelisco(pBichoSel.m_DescPos.Posicion, pBichoSel.GetAngulo(), ref Pc, ref Pe, ref Pd, ref d, ref CosPe2xCosPd2, ref SenPe2xSenPd2);
        // Preferred-selectable bichos are scanned first, so they come before plain selectables in
        // the output. A bicho in both lists is appended twice.
        for (LinkedListNode<CBicho> linkedListNode = GetListaBichosSelecPref().realList.First; linkedListNode != null; linkedListNode = linkedListNode.Next)
        {
            CBicho pBicho = linkedListNode.Value;
            if (pBicho != null && pBicho.m_nEscenario == pBichoSel.m_nEscenario && (pBicho.GetFlagsCursor().IsAnySet(FlagsCursor.GetVal()) || pBicho.GetFlagsUsable().IsAnySet(FlagsUsar.GetVal()) || pBicho.GetFlagsCogible().IsAnySet(FlagsCoger.GetVal())) && GlobalMembers.Dist2Vector(pBichoSel.m_DescPos.Posicion, pBicho.m_DescPos.Posicion) < fMaxDist2 && (ElementosInteresantes.EI_EstaBichoDentroObelisto(pBichoSel.m_DescPos.Posicion, pBicho.m_DescPos.Posicion, ref Pc, ref Pe, ref Pd, ref d, ref CosPe2xCosPd2, ref SenPe2xSenPd2) || pBichoSel.EstaEnAreaDeManejo(pBicho)))
            {
                outputList.Add(pBicho);
            }
        }
        for (LinkedListNode<CBicho> linkedListNode2 = GetListaBichosSeleccionables().realList.First; linkedListNode2 != null; linkedListNode2 = linkedListNode2.Next)
        {
            CBicho pBicho = linkedListNode2.Value;
            if (pBicho != null && pBicho.m_nEscenario == pBichoSel.m_nEscenario && (pBicho.GetFlagsCursor().IsAnySet(FlagsCursor.GetVal()) || pBicho.GetFlagsUsable().IsAnySet(FlagsUsar.GetVal()) || pBicho.GetFlagsCogible().IsAnySet(FlagsCoger.GetVal())) && GlobalMembers.Dist2Vector(pBichoSel.m_DescPos.Posicion, pBicho.m_DescPos.Posicion) < fMaxDist2 && (ElementosInteresantes.EI_EstaBichoDentroObelisto(pBichoSel.m_DescPos.Posicion, pBicho.m_DescPos.Posicion, ref Pc, ref Pe, ref Pd, ref d, ref CosPe2xCosPd2, ref SenPe2xSenPd2) || pBichoSel.EstaEnAreaDeManejo(pBicho)))
            {
                outputList.Add(pBicho);
            }
        }
    }

    /// <summary>
    /// Same two scans and filter as the FastList overload, inserting into pLBCI instead.
    /// </summary>
    public void GetBichosInteresantesCercanos(CLinkedListPtr<CBicho> pLBCI, CBicho pBichoSel, float _fMaxDist, CFlags FlagsCursor, CFlags FlagsUsar, CFlags FlagsCoger)
    {
        float fMaxDist2 = _fMaxDist * _fMaxDist;
        TVector2 Pc = default(TVector2);
        TVector2 Pe = default(TVector2);
        TVector2 Pd = default(TVector2);
        TVector2 d = default(TVector2);
        TVector2 CosPe2xCosPd2 = default(TVector2);
        TVector2 SenPe2xSenPd2 = default(TVector2);
        ElementosInteresantes.EI_PrecalculaDatosObelisco(pBichoSel.m_DescPos.Posicion, pBichoSel.GetAngulo(), ref Pc, ref Pe, ref Pd, ref d, ref CosPe2xCosPd2, ref SenPe2xSenPd2);
        for (LinkedListNode<CBicho> linkedListNode = GetListaBichosSelecPref().realList.First; linkedListNode != null; linkedListNode = linkedListNode.Next)
        {
            CBicho pBicho = linkedListNode.Value;
            if (pBicho != null && pBicho.m_nEscenario == pBichoSel.m_nEscenario && (pBicho.GetFlagsCursor().IsAnySet(FlagsCursor.GetVal()) || pBicho.GetFlagsUsable().IsAnySet(FlagsUsar.GetVal()) || pBicho.GetFlagsCogible().IsAnySet(FlagsCoger.GetVal())) && GlobalMembers.Dist2Vector(pBichoSel.m_DescPos.Posicion, pBicho.m_DescPos.Posicion) < fMaxDist2 && (ElementosInteresantes.EI_EstaBichoDentroObelisto(pBichoSel.m_DescPos.Posicion, pBicho.m_DescPos.Posicion, ref Pc, ref Pe, ref Pd, ref d, ref CosPe2xCosPd2, ref SenPe2xSenPd2) || pBichoSel.EstaEnAreaDeManejo(pBicho)))
            {
                pLBCI.Inserta(pBicho);
            }
        }
        for (LinkedListNode<CBicho> linkedListNode2 = GetListaBichosSeleccionables().realList.First; linkedListNode2 != null; linkedListNode2 = linkedListNode2.Next)
        {
            CBicho pBicho = linkedListNode2.Value;
            if (pBicho != null && pBicho.m_nEscenario == pBichoSel.m_nEscenario && (pBicho.GetFlagsCursor().IsAnySet(FlagsCursor.GetVal()) || pBicho.GetFlagsUsable().IsAnySet(FlagsUsar.GetVal()) || pBicho.GetFlagsCogible().IsAnySet(FlagsCoger.GetVal())) && GlobalMembers.Dist2Vector(pBichoSel.m_DescPos.Posicion, pBicho.m_DescPos.Posicion) < fMaxDist2 && (ElementosInteresantes.EI_EstaBichoDentroObelisto(pBichoSel.m_DescPos.Posicion, pBicho.m_DescPos.Posicion, ref Pc, ref Pe, ref Pd, ref d, ref CosPe2xCosPd2, ref SenPe2xSenPd2) || pBichoSel.EstaEnAreaDeManejo(pBicho)))
            {
                pLBCI.Inserta(pBicho);
            }
        }
    }
}
