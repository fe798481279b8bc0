/*
 * Gives a character or object its movement speeds, sense toggles, tooltip, classification flags,
 * save and load, and the merging of a picked-up item into a matching inventory item. The speed
 * getters first look for a per-bicho entry in TablaInfo and fall back to fixed values by
 * TipoBicho, using -1 for types with no value. GetToolTip feeds SetYippeeFlags, which sorts the
 * bicho into the UnityToGame exceptional or ladder lists and sets bits in m_FlagsYippee.
 * FusionaEnInventario first calls GetBichoEnInventarioFusionableConBicho to pick a partner in the
 * container, then adds the picked item's counts into that partner. In miSav the order of the calls
 * is the layout of the saved data, so reading and writing must match.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class CBicho : CReceptorMensajes
{
    /// <summary>
    /// Returns the crawling speed. A TablaInfo entry for this bicho wins; only when there is none
    /// does the type switch apply, and types not named there keep -1. Example: a TPB_COCODRILO with
    /// no table entry returns 6, a TPB_MUNECO returns 15.
    /// </summary>
    public float GetVelocidadArrastrarse()
    {
        float result = -1f;
        TInfoVelComando tInfoVelComando = TablaInfo.FindInfoVelComandoPorBicho(this);
        if (tInfoVelComando != null)
        {
            result = tInfoVelComando.fVelocidadArrastrarse;
        }
        else
        {
            TipoBicho tipoBicho = GetTipoBicho();
            switch (tipoBicho)
            {
                case TipoBicho.TPB_PINGUINO:
                case TipoBicho.TPB_MORSA:
                    result = 2.5f;
                    break;
                case TipoBicho.TPB_COCODRILO:
                    result = 6f;
                    break;
                case TipoBicho.TPB_SOLDADO:
                case TipoBicho.TPB_PATRULLERO:
                    result = 3f;
                    break;
                case TipoBicho.TPB_MUNECO:
                    result = 15f;
                    break;
            }
        }

        return result;
    }

    /// <summary>
    /// Same lookup order as GetVelocidadArrastrarse; the fallback values match it except for
    /// TPB_MUNECO, which swims at 5 instead of 15.
    /// </summary>
    public float GetVelocidadNadar()
    {
        float result = -1f;
        TInfoVelComando tInfoVelComando = TablaInfo.FindInfoVelComandoPorBicho(this);
        if (tInfoVelComando != null)
        {
            result = tInfoVelComando.fVelocidadNadar;
        }
        else
        {
            TipoBicho tipoBicho = GetTipoBicho();
            switch (tipoBicho)
            {
                case TipoBicho.TPB_PINGUINO:
                case TipoBicho.TPB_MORSA:
                    result = 2.5f;
                    break;
                case TipoBicho.TPB_COCODRILO:
                    result = 6f;
                    break;
                case TipoBicho.TPB_SOLDADO:
                case TipoBicho.TPB_PATRULLERO:
                    result = 3f;
                    break;
                case TipoBicho.TPB_MUNECO:
                    result = 5f;
                    break;
            }
        }

        return result;
    }

    /// <summary>
    /// Without a table entry, fast swimming differs from normal swimming only for TPB_MUNECO (9
    /// against 5); penguins, walruses, crocodiles, soldiers and patrollers get the same value in
    /// both.
    /// </summary>
    public float GetVelocidadNadarRapido()
    {
        float result = -1f;
        TInfoVelComando tInfoVelComando = TablaInfo.FindInfoVelComandoPorBicho(this);
        if (tInfoVelComando != null)
        {
            result = tInfoVelComando.fVelocidadNadarRapido;
        }
        else
        {
            TipoBicho tipoBicho = GetTipoBicho();
            switch (tipoBicho)
            {
                case TipoBicho.TPB_PINGUINO:
                case TipoBicho.TPB_MORSA:
                    result = 2.5f;
                    break;
                case TipoBicho.TPB_COCODRILO:
                    result = 6f;
                    break;
                case TipoBicho.TPB_SOLDADO:
                case TipoBicho.TPB_PATRULLERO:
                    result = 3f;
                    break;
                case TipoBicho.TPB_MUNECO:
                    result = 9f;
                    break;
            }
        }

        return result;
    }

    /// <summary>
    /// Its fallback values are the same as those for crawling, including 15 for TPB_MUNECO.
    /// </summary>
    public float GetVelocidadBucear()
    {
        float result = -1f;
        TInfoVelComando tInfoVelComando = TablaInfo.FindInfoVelComandoPorBicho(this);
        if (tInfoVelComando != null)
        {
            result = tInfoVelComando.fVelocidadBucear;
        }
        else
        {
            TipoBicho tipoBicho = GetTipoBicho();
            switch (tipoBicho)
            {
                case TipoBicho.TPB_PINGUINO:
                case TipoBicho.TPB_MORSA:
                    result = 2.5f;
                    break;
                case TipoBicho.TPB_COCODRILO:
                    result = 6f;
                    break;
                case TipoBicho.TPB_SOLDADO:
                case TipoBicho.TPB_PATRULLERO:
                    result = 3f;
                    break;
                case TipoBicho.TPB_MUNECO:
                    result = 15f;
                    break;
            }
        }

        return result;
    }

    /// <summary>
    /// Its fallback values are the same as GetVelocidadBucear's, so only a TablaInfo entry can make
    /// fast diving differ from normal diving.
    /// </summary>
    public float GetVelocidadBucearRapido()
    {
        float result = -1f;
        TInfoVelComando tInfoVelComando = TablaInfo.FindInfoVelComandoPorBicho(this);
        if (tInfoVelComando != null)
        {
            result = tInfoVelComando.fVelocidadBucearRapido;
        }
        else
        {
            TipoBicho tipoBicho = GetTipoBicho();
            switch (tipoBicho)
            {
                case TipoBicho.TPB_PINGUINO:
                case TipoBicho.TPB_MORSA:
                    result = 2.5f;
                    break;
                case TipoBicho.TPB_COCODRILO:
                    result = 6f;
                    break;
                case TipoBicho.TPB_SOLDADO:
                case TipoBicho.TPB_PATRULLERO:
                    result = 3f;
                    break;
                case TipoBicho.TPB_MUNECO:
                    result = 15f;
                    break;
            }
        }

        return result;
    }

    /// <summary>
    /// Only soldiers, patrollers (2) and TPB_MUNECO (5) have a fallback climbing speed; every other
    /// type without a table entry gets -1.
    /// </summary>
    public float GetVelocidadTrepar()
    {
        float result = -1f;
        TInfoVelComando tInfoVelComando = TablaInfo.FindInfoVelComandoPorBicho(this);
        if (tInfoVelComando != null)
        {
            result = tInfoVelComando.fVelocidadTrepar;
        }
        else
        {
            TipoBicho tipoBicho = GetTipoBicho();
            switch (tipoBicho)
            {
                case TipoBicho.TPB_SOLDADO:
                case TipoBicho.TPB_PATRULLERO:
                    result = 2f;
                    break;
                case TipoBicho.TPB_MUNECO:
                    result = 5f;
                    break;
            }
        }

        return result;
    }

    /// <summary>
    /// Unlike the other speed getters, this one never reads TablaInfo. Side 0 or visibility flag 8
    /// or 9 gives a fixed 2 before the type is checked. Example: a TPB_MUNECO on side 0 returns 2,
    /// not 4, because the first branch wins.
    /// </summary>
    public float GetVelocidadEscalar()
    {
        float result = -1f;
        // The same condition guards GetAlturaMinimaImpactoAliado, so both getters treat the same
        // bichos as allied.
        if (GetTipoBando() == 0 || GetFlagsVisibilidad().IsSet(8) || GetFlagsVisibilidad().IsSet(9))
        {
            result = 2f;
        }
        else
        {
            TipoBicho tipoBicho = GetTipoBicho();
            switch (tipoBicho)
            {
                case TipoBicho.TPB_SOLDADO:
                case TipoBicho.TPB_PATRULLERO:
                    result = 2f;
                    break;
                case TipoBicho.TPB_MUNECO:
                    result = 4f;
                    break;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns -1 unless the bicho passes the side/visibility test and TablaInfo has a general
    /// entry for it. Only then is that entry's minimum impact height used.
    /// </summary>
    public float GetAlturaMinimaImpactoAliado()
    {
        float result = -1f;
        if (GetTipoBando() == 0 || GetFlagsVisibilidad().IsSet(8) || GetFlagsVisibilidad().IsSet(9))
        {
            TInfoGeneralComando tInfoGeneralComando = TablaInfo.FindInfoGeneralComandoPorBicho(this);
            if (tInfoGeneralComando != null)
            {
                result = tInfoGeneralComando.fAlturaMinimaImpacto;
            }
        }

        return result;
    }

    /// <summary>
    /// Forwards straight to m_pCompor without a null check, so the behaviour component must already
    /// exist.
    /// </summary>
    public void PreparaFusion()
    {
        m_pCompor.PreparaFusion();
    }

    /// <summary>
    /// Checks whether a TPB_CHUSMA on a grid holds the weapon its grid type calls for. The grid
    /// type gives the cell coordinates from s_aTipoArmaChusmaEnCoordenadas, and the object in that
    /// cell must have the matching weapon type. Non-chusma bichos, a missing grid or missing grid
    /// info all give false.
    /// </summary>
    public bool CompruebaHayArmaValidaParaChusma()
    {
        bool result = false;
        // These stay 0,0 when the table has no row for this grid type, so the cell at the origin
        // is then the one checked.
        int iX = 0;
        int iY = 0;
        if (GetTipoBicho() == TipoBicho.TPB_CHUSMA && m_pCuadricula != null)
        {
            TInfoCuadricula infoCuadricula = m_pCuadricula.GetInfoCuadricula();
            if (infoCuadricula != null)
            {
                // Linear scan; setting i to Length ends the loop after the first match, so the
                // first matching row decides the coordinates.
                for (int i = 0; i < s_aTipoArmaChusmaEnCoordenadas.Length; i++)
                {
                    if (s_aTipoArmaChusmaEnCoordenadas[i].tipo == infoCuadricula.TipoCuadricula)
                    {
                        iX = s_aTipoArmaChusmaEnCoordenadas[i].x;
                        iY = s_aTipoArmaChusmaEnCoordenadas[i].y;
                        i = s_aTipoArmaChusmaEnCoordenadas.Length;
                    }
                }

                // The cell object is fetched before the grid type is checked; grid types not
                // listed below leave the result false.
                TInfoObjeto objetoEnCoordenadasCuadricula = m_pCuadricula.GetObjetoEnCoordenadasCuadricula(iX, iY);
                // Each armed grid type accepts only its own weapon: pistoleers need TPB_PISTOLA,
                // riflemen TPB_RIFLE and bazooka men TPB_BAZOOKA.
                switch (infoCuadricula.TipoCuadricula)
                {
                    case TipoCuadricula.Val.CUADRICULA_PISTOLERO:
                        if (objetoEnCoordenadasCuadricula != null && objetoEnCoordenadasCuadricula.pBicho.GetTipoBicho() == TipoBicho.TPB_PISTOLA)
                        {
                            result = true;
                        }

                        break;
                    case TipoCuadricula.Val.CUADRICULA_FUSILERO:
                        if (objetoEnCoordenadasCuadricula != null && objetoEnCoordenadasCuadricula.pBicho.GetTipoBicho() == TipoBicho.TPB_RIFLE)
                        {
                            result = true;
                        }

                        break;
                    case TipoCuadricula.Val.CUADRICULA_BAZOKERO:
                        if (objetoEnCoordenadasCuadricula != null && objetoEnCoordenadasCuadricula.pBicho.GetTipoBicho() == TipoBicho.TPB_BAZOOKA)
                        {
                            result = true;
                        }

                        break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// A null or empty type leaves the current handling point untouched. Otherwise the old point is
    /// ended before it is replaced, so End runs once on each instance that is dropped.
    /// </summary>
    public void Cambia_PuntoManejo(string pszTipo)
    {
        if (!string.IsNullOrEmpty(pszTipo))
        {
            if (m_pPuntoManejo != null)
            {
                m_pPuntoManejo.End();
                m_pPuntoManejo = null;
            }

            m_pPuntoManejo = new CPuntoManejo();
            m_pPuntoManejo.Init(pszTipo);
        }
    }

    public CEstadoEnMundo GetEstadoEnMundo()
    {
        return m_EstadoEnMundo;
    }

    public CEstadoListas GetEstadoListas()
    {
        return m_EstadoListas;
    }

    /// <summary>
    /// The Permite methods do nothing when this bicho has no matching sense component, so they are
    /// harmless on objects without sight, hearing or smell.
    /// </summary>
    public void PermiteVista(bool bPermiteVista)
    {
        if (m_pVista != null)
        {
            m_pVista.PermiteVista(bPermiteVista);
        }
    }

    public void PermiteOido(bool bPermiteOido)
    {
        if (m_pOido != null)
        {
            m_pOido.PermiteOido(bPermiteOido);
        }
    }

    public void PermiteOlfato(bool bPermiteOlfato)
    {
        if (m_pOlfato != null)
        {
            m_pOlfato.PermiteOlfato(bPermiteOlfato);
        }
    }

    /// <summary>
    /// The behaviour component's tooltip takes precedence. The global string table is used only
    /// when that gives null and a handle was set with SetToolTip; otherwise the result is null.
    /// forceEnglish is passed through to the string lookup.
    /// </summary>
    public string GetToolTip(bool forceEnglish = false)
    {
        string result = null;
        if (m_pCompor != null)
        {
            result = m_pCompor.GetToolTip();
        }

        if (result == null && m_iHTip != 0)
        {
            result = Globals.g_pGestorStrGlobal.FindString(m_iHTip, forceEnglish);
        }

        return result;
    }

    /// <summary>
    /// A handle of 0 turns off the string-table fallback in GetToolTip.
    /// </summary>
    public void SetToolTip(uint uFli)
    {
        m_iHTip = uFli;
    }

    /// <summary>
    /// Sorts the bicho into classes by setting bits in m_FlagsYippee: 1 for named objects and
    /// transports, 2 for one ladder at a fixed position, 4 for ladder-like types, 8 for hooks and
    /// 16 for windows. It also adds the bicho to the UnityToGame lists, checking Contains first so
    /// that a bicho is never listed twice.
    /// </summary>
    private void SetYippeeFlags()
    {
        // The tooltip is compared in its English form, so the match does not depend on the
        // language in use; the one exception is matched by token instead.
        bool bPorNombre = GetToolTip(true) == "MODEL" || GetToolTip(true) == "LIGHT AIRCRAFT" || GetToolTip(true) == "BALLOON" || GetToolTip(true) == "RADIO" || GetToolTip(true) == "PRISON CAGE" || GetToken() == "CARCEL_COLGANTE";
        // Counts as transport: vehicles, lifts of either kind, and animals whose drivable flags
        // have 32768 set.
        bool bEsTransporte = GetTipoBicho() == TipoBicho.TPB_VEHICULO || (GetTipoBicho() == TipoBicho.TPB_ANIMAL && GetFlagsConducible().IsSet(32768u)) || GetTipoBicho() == TipoBicho.TPB_ASCENSOR_INTERESCENARIOS || GetTipoBicho() == TipoBicho.TPB_ASCENSOR;
        if (bPorNombre || bEsTransporte)
        {
            FlagsYippee_Set(1u);
            if (!UnityToGame.exceptionalObjects.Contains(this))
            {
                UnityToGame.exceptionalObjects.Add(this);
            }
        }

        // Exact float equality, so only a TPB_ESCALA placed at exactly these coordinates gets bit
        // 2 and is added to the exceptional list.
        if (GetTipoBicho() == TipoBicho.TPB_ESCALA && m_DescPos.Posicion.x == 582.5384f && m_DescPos.Posicion.y == 933.229f)
        {
            if (!UnityToGame.exceptionalObjects.Contains(this))
            {
                UnityToGame.exceptionalObjects.Add(this);
            }

            FlagsYippee_Set(2u);
        }

        // TPB_GANCHO matches here and again in the next block, setting both 4 and 8; the Contains
        // check keeps it from being added to ladderObjects twice.
        if (GetTipoBicho() == TipoBicho.TPB_ACCESOESCALA || GetTipoBicho() == TipoBicho.TPB_ESCALA || GetTipoBicho() == TipoBicho.TPB_ESCALA_ENROLLABLE || GetTipoBicho() == TipoBicho.TPB_ESCALA_SABANA || GetTipoBicho() == TipoBicho.TPB_GANCHO)
        {
            if (!UnityToGame.ladderObjects.Contains(this))
            {
                UnityToGame.ladderObjects.Add(this);
            }

            FlagsYippee_Set(4u);
        }

        if (GetTipoBicho() == TipoBicho.TPB_GANCHO)
        {
            FlagsYippee_Set(8u);
            if (!UnityToGame.ladderObjects.Contains(this))
            {
                UnityToGame.ladderObjects.Add(this);
            }
        }

        if (GetTipoBicho() == TipoBicho.TPB_VENTANA)
        {
            FlagsYippee_Set(16u);
            if (!UnityToGame.exceptionalObjects.Contains(this))
            {
                UnityToGame.exceptionalObjects.Add(this);
            }
        }
    }

    public bool FlagsYippee_IsSet(uint uFlag)
    {
        return m_FlagsYippee.IsSet(uFlag);
    }

    private void FlagsYippee_Set(uint uFlag)
    {
        m_FlagsYippee.Set(uFlag);
    }

    /// <summary>
    /// Serialises and deserialises the bicho through one path, with the ISavRW deciding the
    /// direction. The order of the calls is the layout of the saved data, so inserting, removing or
    /// reordering a field breaks loading of data written before the change. Always returns 0.
    /// </summary>
    public int miSav(ISavRW _pRW)
    {
        _pRW.savSerialiseInstance(ref m_pInfoBichoEnCuadricula);
        _pRW.savSerialiseInstance(ref m_pHabitaculo);
        _pRW.savSerialiseInstance(ref m_pGestorAnimDisparo);
        _pRW.savSerialiseInstance(ref m_pRemolque);
        // The sav_registro helpers return the instance to keep. On reading this can be a new
        // object, so the result must be assigned back to the field.
        m_pAnimador = CAnimador.sav_registro(_pRW, m_pAnimador);
        _pRW.savSerialiseInstance(ref m_pAnimador2d);
        _pRW.savSerialiseInstance(ref m_pAnimadorSilueta);
        m_pCompor = CCompor.sav_registro(_pRW, m_pCompor);
        m_pVista = CVista.sav_registro(_pRW, m_pVista);
        m_pMotor = CMotor.sav_registro(_pRW, m_pMotor);
        m_pZonaSeleccion = CZonaSeleccion.sav_registro(_pRW, m_pZonaSeleccion);
        m_pVolColision = CVolColision.sav_registro(_pRW, m_pVolColision);
        // On writing, the action count is stored first. On reading, the value returned here is the
        // loop bound that rebuilds the list, so the count and the records must stay together.
        uint uNumAcciones = _pRW.savType(m_ListaAcciones.Cuenta());
        if (_pRW.IsWriting())
        {
            // Actions are written in the order of the underlying linked list, each through
            // CAccion.sav_registro.
            LinkedListNode<CAccion> linkedListNode = m_ListaAcciones.realList.First;
            while (linkedListNode != null)
            {
                CAccion pAccion = linkedListNode.Value;
                CAccion.sav_registro(_pRW, pAccion);
                linkedListNode = linkedListNode.Next;
            }
        }
        else
        {
            for (uint uAccion = 0u; uAccion < uNumAcciones; uAccion++)
            {
                // Passing null lets sav_registro build a new action from the stream; each one is
                // then added to m_ListaAcciones.
                CAccion pAccion = null;
                pAccion = CAccion.sav_registro(_pRW, pAccion);
                m_ListaAcciones.Inserta(pAccion);
            }
        }

        _pRW.savSerialiseInstance(ref m_pOido);
        _pRW.savSerialiseInstance(ref m_pOlfato);
        _pRW.savSerialiseInstance(ref m_pPuntoManejo);
        _pRW.savSerialiseInstance(ref m_pUsaHab);
        _pRW.savSerialiseInstance(ref m_pEncuesta);
        _pRW.savSerialiseInstance(ref m_pGEL);
        _pRW.savSerialiseInstance(ref m_pContenedor);
        _pRW.savSerialiseInstance(ref m_pCuadricula);
        _pRW.savSerialiseInstance(ref m_pElementoTransferPasado);
        // After loading, flag 33554432 is cleared, so a restored bicho does not keep that bit from
        // the saved state.
        if (_pRW.IsReading())
        {
            GetFlags().Clear(33554432u);
        }

        return 0;
    }

    /// <summary>
    /// Captures position, angle and scenario into a new TInfoGrabaCargaSencillo passed back through
    /// the ref parameter; the return value is always 0.
    /// </summary>
    public uint GrabaSencillo(ref object pBufferDatos)
    {
        int b = 0;
        TInfoGrabaCargaSencillo tInfoGrabaCargaSencillo = new TInfoGrabaCargaSencillo();
        tInfoGrabaCargaSencillo.Pos = m_DescPos.Posicion;
        tInfoGrabaCargaSencillo.Ang = GetAngulo();
        tInfoGrabaCargaSencillo.Esc = m_nEscenario;
        pBufferDatos = tInfoGrabaCargaSencillo;
        return (uint)b;
    }

    /// <summary>
    /// Expects the object produced by GrabaSencillo; any other type fails the cast. If the saved
    /// scenario has no sector map, the bicho is not moved. Otherwise the sector is looked up from
    /// the saved position and the bicho is teleported there.
    /// </summary>
    public void CargaSencillo(object pBufferDatos)
    {
        TInfoGrabaCargaSencillo tInfoGrabaCargaSencillo = (TInfoGrabaCargaSencillo)pBufferDatos;
        CMapa mapaSectoresById = Globals.g_pMundo.GetMapaSectoresById(tInfoGrabaCargaSencillo.Esc);
        if (mapaSectoresById != null)
        {
            TSector sectorResultado = mapaSectoresById.FindSector(tInfoGrabaCargaSencillo.Pos);
            Teleport(tInfoGrabaCargaSencillo.Pos, tInfoGrabaCargaSencillo.Ang, (uint)tInfoGrabaCargaSencillo.Esc, sectorResultado, true);
        }
    }

    /// <summary>
    /// Visibility handling for drawing runs first; after that only a bicho with
    /// m_bPintableDefinitivo set reaches an animator. The 3D animator takes precedence, and the 2D
    /// one is used only when no 3D animator exists.
    /// </summary>
    public void BeforeDraw()
    {
        GestionPintabilidadPorVisibilidadAlemanes();
        if (m_bPintableDefinitivo)
        {
            if (m_pAnimador != null)
            {
                m_pAnimador.BeforeDraw(GetAngulo(), GetpDescPos(), (uint)m_nEscenario);
            }
            else if (m_pAnimador2d != null)
            {
                m_pAnimador2d.BeforeDraw(m_DescPos.Posicion, GetAngulo());
            }
        }
    }

    public uint GetPesoEnGramos()
    {
        return m_uPesoEnGramos;
    }

    /// <summary>
    /// Finds the inventory item that pBicho can be merged into. It returns null when there is no
    /// container, pBicho is null, no partner exists, or the type is not listed. Stackable items
    /// look for their own type; magazines, weapons, syringes, ampoules and clothing look for a
    /// related type.
    /// </summary>
    public CBicho GetBichoEnInventarioFusionableConBicho(CBicho pBicho)
    {
        CBicho result = null;
        if (GetContenedor() != null && pBicho != null)
        {
            switch (pBicho.GetTipoBicho())
            {
                case TipoBicho.TPB_BOTIQUIN:
                case TipoBicho.TPB_MINA:
                case TipoBicho.TPB_MINACONTRACARRO:
                case TipoBicho.TPB_GRANADA:
                case TipoBicho.TPB_BOMBA_GAS:
                case TipoBicho.TPB_BOMBA_HUMO:
                case TipoBicho.TPB_MOLOTOV:
                case TipoBicho.TPB_DOCS_COLDITZ:
                case TipoBicho.TPB_TABACO:
                case TipoBicho.TPB_ESCALA_SABANA:
                case TipoBicho.TPB_LATA_COMIDA:
                    // Stackable items search by their own type and pass pBicho to the container
                    // lookup; the syringe and cross-type lookups below pass null instead.
                    result = GetContenedor().GetBichoDeTipo(pBicho.GetTipoBicho(), pBicho);
                    break;
                // A magazine first looks for a magazine of its weapon type, then for a weapon of
                // that type with limited ammunition it can load.
                case TipoBicho.TPB_CARGADOR:
                    {
                        TInfoCargador tInfoCargador = (TInfoCargador)pBicho.GetInfoEspecial();
                        result = GetContenedor().GetCargadorDeTipo(tInfoCargador.TipoCargador, pBicho);
                        if (result == null)
                        {
                            result = GetContenedor().GetArmaConMunicionLimitada(tInfoCargador.TipoCargador, pBicho);
                        }

                        break;
                    }
                // A syringe always pairs with an ampoule, never with another syringe.
                case TipoBicho.TPB_JERINGUILLA:
                    result = GetContenedor().GetBichoDeTipo(TipoBicho.TPB_AMPOLLA, null);
                    break;
                // An ampoule prefers another ampoule to stack with and falls back to a syringe it
                // can fill.
                case TipoBicho.TPB_AMPOLLA:
                    result = GetContenedor().GetBichoDeTipo(pBicho.GetTipoBicho(), pBicho);
                    if (result == null)
                    {
                        result = GetContenedor().GetBichoDeTipo(TipoBicho.TPB_JERINGUILLA, null);
                    }

                    break;
                // Weapons merge only when their ammunition is limited: first into a magazine of
                // the same weapon type, then into another limited-ammo weapon of that type.
                case TipoBicho.TPB_PISTOLA:
                case TipoBicho.TPB_RIFLE:
                case TipoBicho.TPB_RIFLEFRANCO:
                case TipoBicho.TPB_BAZOOKA:
                case TipoBicho.TPB_METRALLETA:
                case TipoBicho.TPB_ARPON:
                    if (Misc.EsArmaConMunicionLimitada(pBicho))
                    {
                        TTipoArma tipoArmaPorTipoBicho = TiposArmas.GetTipoArmaPorTipoBicho(pBicho.GetTipoBicho());
                        result = GetContenedor().GetCargadorDeTipo(tipoArmaPorTipoBicho, pBicho);
                        if (result == null)
                        {
                            result = GetContenedor().GetArmaConMunicionLimitada(tipoArmaPorTipoBicho, pBicho);
                        }
                    }

                    break;
                // Rags pair with a uniform of the same rank.
                case TipoBicho.TPB_TRAPOS:
                    {
                        TInfoTraje tInfoTraje = (TInfoTraje)pBicho.GetInfoEspecial();
                        if (tInfoTraje != null)
                        {
                            result = GetContenedor().GetUniformeDeRango(tInfoTraje.RangoTraje, null);
                        }

                        break;
                    }
                // A generic suit counts only if Misc.EsUniforme accepts it. It first looks for a
                // uniform of the same rank, then for rags of that rank.
                case TipoBicho.TPB_TRAJEGENERICO:
                    if (Misc.EsUniforme(pBicho))
                    {
                        TInfoTraje tInfoTraje = (TInfoTraje)pBicho.GetInfoEspecial();
                        if (tInfoTraje != null)
                        {
                            result = GetContenedor().GetUniformeDeRango(tInfoTraje.RangoTraje, pBicho);
                        }

                        if (result == null && tInfoTraje != null)
                        {
                            result = GetContenedor().GetTrapoDeRango(tInfoTraje.RangoTraje, null);
                        }
                    }

                    break;
            }
        }

        return result;
    }

    /// <summary>
    /// Merges pBicho into its inventory partner and returns the bicho whose contents were absorbed,
    /// or null when nothing merged. Most cases add pBicho's counts into the inventory item and
    /// return pBicho. The syringe case returns the inventory ampoule, and the weapon/magazine cross
    /// case returns whichever side is the magazine.
    /// </summary>
    public CBicho FusionaEnInventario(CBicho pBicho)
    {
        CBicho result = null;
        if (pBicho != null)
        {
            CBicho bichoEnInventarioFusionableConBicho = GetBichoEnInventarioFusionableConBicho(pBicho);
            if (bichoEnInventarioFusionableConBicho != null)
            {
                switch (pBicho.GetTipoBicho())
                {
                    case TipoBicho.TPB_MINA:
                    case TipoBicho.TPB_MINACONTRACARRO:
                        {
                            TBombaInfo tBombaInfo = (TBombaInfo)bichoEnInventarioFusionableConBicho.GetInfoEspecial();
                            TBombaInfo tBombaInfoAFusionar = (TBombaInfo)pBicho.GetInfoEspecial();
                            // Unit counts add up: 2 mines in inventory plus 3 picked up leaves 5
                            // on the inventory item.
                            tBombaInfo.SetNumUnidades(tBombaInfo.GetNumUnidades() + tBombaInfoAFusionar.GetNumUnidades());
                            result = pBicho;
                            break;
                        }
                    case TipoBicho.TPB_GRANADA:
                        {
                            TInfoGranada tInfoGranada = (TInfoGranada)bichoEnInventarioFusionableConBicho.GetInfoEspecial();
                            TInfoGranada tInfoGranadaAFusionar = (TInfoGranada)pBicho.GetInfoEspecial();
                            tInfoGranada.uNumeroGranadas += tInfoGranadaAFusionar.uNumeroGranadas;
                            result = pBicho;
                            break;
                        }
                    case TipoBicho.TPB_BOMBA_GAS:
                        {
                            TInfoBombaGas tInfoBombaGas = (TInfoBombaGas)bichoEnInventarioFusionableConBicho.GetInfoEspecial();
                            TInfoBombaGas tInfoBombaGasAFusionar = (TInfoBombaGas)pBicho.GetInfoEspecial();
                            tInfoBombaGas.uNumeroGranadas += tInfoBombaGasAFusionar.uNumeroGranadas;
                            result = pBicho;
                            break;
                        }
                    case TipoBicho.TPB_BOMBA_HUMO:
                        {
                            TInfoBombaHumo tInfoBombaHumo = (TInfoBombaHumo)bichoEnInventarioFusionableConBicho.GetInfoEspecial();
                            TInfoBombaHumo tInfoBombaHumoAFusionar = (TInfoBombaHumo)pBicho.GetInfoEspecial();
                            tInfoBombaHumo.uNumeroGranadas += tInfoBombaHumoAFusionar.uNumeroGranadas;
                            result = pBicho;
                            break;
                        }
                    case TipoBicho.TPB_MOLOTOV:
                        {
                            TInfoMolotov tInfoMolotov = (TInfoMolotov)bichoEnInventarioFusionableConBicho.GetInfoEspecial();
                            TInfoMolotov tInfoMolotovAFusionar = (TInfoMolotov)pBicho.GetInfoEspecial();
                            tInfoMolotov.uNumeroGranadas += tInfoMolotovAFusionar.uNumeroGranadas;
                            result = pBicho;
                            break;
                        }
                    case TipoBicho.TPB_DOCS_COLDITZ:
                        {
                            TInfoDocsColditz tInfoDocsColditz = (TInfoDocsColditz)bichoEnInventarioFusionableConBicho.GetInfoEspecial();
                            TInfoDocsColditz tInfoDocsColditzAFusionar = (TInfoDocsColditz)pBicho.GetInfoEspecial();
                            // Documents combine as bits, not counts. Merging masks 1, 2 and then 4
                            // gives 7, while picking up a document already held leaves the mask as
                            // it was.
                            tInfoDocsColditz.iDocs |= tInfoDocsColditzAFusionar.iDocs;
                            result = pBicho;
                            // The event is raised only when the mask reaches 7 and an event id is
                            // set. The tooltip is switched whenever 7 is reached.
                            if (tInfoDocsColditz.iDocs == 7)
                            {
                                if (tInfoDocsColditz.uEventoALanzar != 0)
                                {
                                    Globals.g_pMundo.GetIntendencia().LanzarEvento(tInfoDocsColditz.uEventoALanzar);
                                }

                                bichoEnInventarioFusionableConBicho.SetToolTip(Base.STR2FLI('D', 'O', 'J', 'U'));
                            }

                            break;
                        }
                    case TipoBicho.TPB_TABACO:
                        {
                            TInfoTabaco tInfoTabaco = (TInfoTabaco)bichoEnInventarioFusionableConBicho.GetInfoEspecial();
                            TInfoTabaco tInfoTabacoAFusionar = (TInfoTabaco)pBicho.GetInfoEspecial();
                            tInfoTabaco.uNumUnidades += tInfoTabacoAFusionar.uNumUnidades;
                            tInfoTabaco.iNumCigarros += tInfoTabacoAFusionar.iNumCigarros;
                            result = pBicho;
                            break;
                        }
                    case TipoBicho.TPB_ESCALA_SABANA:
                        {
                            TInfoEscala tInfoEscala = (TInfoEscala)bichoEnInventarioFusionableConBicho.GetInfoEspecial();
                            TInfoEscala tInfoEscalaAFusionar = (TInfoEscala)pBicho.GetInfoEspecial();
                            tInfoEscala.SetNumSabanas(tInfoEscala.GetNumSabanas() + tInfoEscalaAFusionar.GetNumSabanas());
                            result = pBicho;
                            break;
                        }
                    case TipoBicho.TPB_BOTIQUIN:
                        {
                            TInfoBotiquin tInfoBotiquin = (TInfoBotiquin)bichoEnInventarioFusionableConBicho.GetInfoEspecial();
                            TInfoBotiquin tInfoBotiquinAFusionar = (TInfoBotiquin)pBicho.GetInfoEspecial();
                            tInfoBotiquin.iCantDeDosis += tInfoBotiquinAFusionar.iCantDeDosis;
                            result = pBicho;
                            break;
                        }
                    case TipoBicho.TPB_LATA_COMIDA:
                        {
                            TInfoLataComida tInfoLataComida = (TInfoLataComida)bichoEnInventarioFusionableConBicho.GetInfoEspecial();
                            TInfoLataComida tInfoLataComidaAFusionar = (TInfoLataComida)pBicho.GetInfoEspecial();
                            tInfoLataComida.uNumUnidades += tInfoLataComidaAFusionar.uNumUnidades;
                            result = pBicho;
                            break;
                        }
                    // Here the picked-up syringe takes the ampoule's doses. Example: a syringe
                    // with 0 doses and an inventory ampoule with 3 ends with 3, and the inventory
                    // ampoule is returned instead of pBicho.
                    case TipoBicho.TPB_JERINGUILLA:
                        {
                            TInfoJeringuilla tInfoJeringuilla = (TInfoJeringuilla)pBicho.GetInfoEspecial();
                            TInfoAmpolla tInfoAmpolla = (TInfoAmpolla)bichoEnInventarioFusionableConBicho.GetInfoEspecial();
                            tInfoJeringuilla.iNumDosis += tInfoAmpolla.uNumDosis;
                            result = bichoEnInventarioFusionableConBicho;
                            break;
                        }
                    // If the partner is an ampoule, doses and ampoule counts both add up. If it is
                    // a syringe, only the doses move into it. Either way pBicho is returned.
                    case TipoBicho.TPB_AMPOLLA:
                        if (bichoEnInventarioFusionableConBicho.GetTipoBicho() == TipoBicho.TPB_AMPOLLA)
                        {
                            TInfoAmpolla tInfoAmpollaEnInventario = (TInfoAmpolla)bichoEnInventarioFusionableConBicho.GetInfoEspecial();
                            TInfoAmpolla tInfoAmpollaAFusionar = (TInfoAmpolla)pBicho.GetInfoEspecial();
                            tInfoAmpollaEnInventario.uNumDosis += tInfoAmpollaAFusionar.uNumDosis;
                            tInfoAmpollaEnInventario.uNumAmpollas += tInfoAmpollaAFusionar.uNumAmpollas;
                            result = pBicho;
                        }
                        else if (bichoEnInventarioFusionableConBicho.GetTipoBicho() == TipoBicho.TPB_JERINGUILLA)
                        {
                            TInfoJeringuilla tInfoJeringuillaEnInventario = (TInfoJeringuilla)bichoEnInventarioFusionableConBicho.GetInfoEspecial();
                            TInfoAmpolla tInfoAmpollaAFusionar = (TInfoAmpolla)pBicho.GetInfoEspecial();
                            tInfoJeringuillaEnInventario.iNumDosis += tInfoAmpollaAFusionar.uNumDosis;
                            result = pBicho;
                        }

                        break;
                    case TipoBicho.TPB_PISTOLA:
                    case TipoBicho.TPB_RIFLE:
                    case TipoBicho.TPB_RIFLEFRANCO:
                    case TipoBicho.TPB_CARGADOR:
                    case TipoBicho.TPB_BAZOOKA:
                    case TipoBicho.TPB_METRALLETA:
                    case TipoBicho.TPB_ARPON:
                        // Same type: magazines add ammunition and weapons add bullets and units.
                        // Different types mean one side is a magazine, whose bullets go into the
                        // weapon.
                        if (pBicho.GetTipoBicho() == bichoEnInventarioFusionableConBicho.GetTipoBicho())
                        {
                            if (pBicho.GetTipoBicho() == TipoBicho.TPB_CARGADOR)
                            {
                                Misc.SumaMunicionCargadores(bichoEnInventarioFusionableConBicho, pBicho);
                                result = pBicho;
                            }
                            else
                            {
                                Misc.SumaBalasYUnidades(bichoEnInventarioFusionableConBicho, pBicho);
                                result = pBicho;
                            }
                        }
                        else
                        {
                            // Example: picking up a magazine while a pistol is in inventory loads
                            // the inventory pistol from the picked magazine. Picking up a pistol
                            // while a magazine is in inventory loads the picked pistol from the
                            // inventory magazine. Both times the magazine is returned.
                            CBicho pArmaDestino = ((pBicho.GetTipoBicho() == TipoBicho.TPB_CARGADOR) ? bichoEnInventarioFusionableConBicho : pBicho);
                            CBicho pCargador = ((pBicho.GetTipoBicho() == TipoBicho.TPB_CARGADOR) ? pBicho : bichoEnInventarioFusionableConBicho);
                            Misc.SumaBalasCargadorAArma(pArmaDestino, pCargador);
                            result = pCargador;
                        }

                        break;
                    // Rags add their pieces to the inventory uniform; nothing merges, and null is
                    // returned, if either info object is missing.
                    case TipoBicho.TPB_TRAPOS:
                        {
                            TInfoTrapos tInfoTrapos = (TInfoTrapos)pBicho.GetInfoEspecial();
                            TInfoTraje tInfoTrajeEnInventario = (TInfoTraje)bichoEnInventarioFusionableConBicho.GetInfoEspecial();
                            if (tInfoTrapos != null && tInfoTrajeEnInventario != null)
                            {
                                tInfoTrajeEnInventario.iNumRetales += tInfoTrapos.iNumRetales;
                                result = pBicho;
                            }

                            break;
                        }
                    // A generic suit adds its pieces and passes its uniforms to the inventory suit
                    // through PasaUniformes.
                    case TipoBicho.TPB_TRAJEGENERICO:
                        {
                            TInfoTraje tInfoTraje = (TInfoTraje)pBicho.GetInfoEspecial();
                            TInfoTraje tInfoTrajeEnInventario = (TInfoTraje)bichoEnInventarioFusionableConBicho.GetInfoEspecial();
                            if (tInfoTraje != null && tInfoTrajeEnInventario != null)
                            {
                                tInfoTrajeEnInventario.iNumRetales += tInfoTraje.iNumRetales;
                                tInfoTrajeEnInventario.PasaUniformes(tInfoTraje);
                                result = pBicho;
                            }

                            break;
                        }
                }
            }
        }

        return result;
    }

    public bool GetHabloEnAleman()
    {
        return m_bHabloEnAleman;
    }

    public bool GetHabloEnJapones()
    {
        return m_bHabloEnJapones;
    }

    public void SetHabloEnAleman(bool a)
    {
        m_bHabloEnAleman = a;
    }

    public void SetHabloEnJapones(bool a)
    {
        m_bHabloEnJapones = a;
    }

    /// <summary>
    /// Escenario is reset to 0 first, so callers get 0 whenever no scenario change is in progress.
    /// </summary>
    public bool GetEstoyCambiandoDeEscenario(ref int Escenario)
    {
        bool result = false;
        Escenario = 0;
        if (m_bEstoyCambiandoDeEscenario)
        {
            result = true;
            Escenario = m_iEscenarioAlQueVoy;
        }

        return result;
    }

    /// <summary>
    /// Sets the flag and target together; GetEstoyCambiandoDeEscenario reports the target only
    /// while the flag is true.
    /// </summary>
    public void SetEstoyCambiandoDeEscenario(bool bEstoy, int Escenario)
    {
        m_bEstoyCambiandoDeEscenario = bEstoy;
        m_iEscenarioAlQueVoy = Escenario;
    }

    /// <summary>
    /// Compares the animation name against s_TablaRelacionAniTamanoCuadricula without regard to
    /// case and returns the armed variant from the first matching row, or null when no row matches.
    /// </summary>
    public string GetAnimConArmaChusma(string szAnimInicial)
    {
        int iFila = 0;
        string result = null;
        bool bFinTabla = false;
        bool bEncontrado = false;
        while (!bFinTabla && !bEncontrado)
        {
            if (Base.stricmp(s_TablaRelacionAniTamanoCuadricula[iFila].pszNombreAni, szAnimInicial) == 0)
            {
                result = s_TablaRelacionAniTamanoCuadricula[iFila].pszAniConArma;
                bEncontrado = true;
            }

            // The index stops at the last row, and reaching it ends the loop even if nothing
            // matched.
            if (iFila < s_TablaRelacionAniTamanoCuadricula.Length - 1)
            {
                iFila++;
            }
            else
            {
                bFinTabla = true;
            }
        }

        return result;
    }

    public bool MiJugadorEstaIntercambiando()
    {
        return m_bJugadorEstaIntercambiando;
    }

    public void NotificaJugadorEstaIntercambiando()
    {
        m_bJugadorEstaIntercambiando = true;
    }

    public void NotificaJugadorDejaDeIntercambiar()
    {
        m_bJugadorEstaIntercambiando = false;
    }

    /// <summary>
    /// Returns -1 when there is no behaviour component; otherwise the component supplies the value.
    /// </summary>
    public int GetTiposReconoceDisfrazados()
    {
        if (m_pCompor != null)
        {
            return m_pCompor.GetTiposReconoceDisfrazados();
        }

        return -1;
    }
}
