/// <summary>
/// Loads the list of face animation sequences from DATA\\ANIMS\\SECUENCIAS3D.MSB and answers
/// lookups on it by sequence id: animation ids, frame counts, screen offsets and appearance. Init
/// builds one TSecuencia3DGestorCompleta per indexed child of the SECUENCIAS key. With 3D faces,
/// each holds one entry per character animation, all sharing a single CSecuencia3D; on the 2D
/// layer, each holds a single QUIETO entry. The lookups by id walk the list with a shared member
/// iterator and match on the IdSec3D of each entry's first element. Appearance choices are kept in
/// m_AspectosSecuencia, position for position with the sequence list, so they can be serialised and
/// reapplied with RellenarAspectosPostCarga. End, also called at the start of Init, tears
/// everything down only while the object is marked ok.
/// </summary>
public class CGestorGeneralSecuencias3D
{
    // Constructores
    public CGestorGeneralSecuencias3D()
    {
        // Marked not ok so that an End before the first Init does nothing.
        m_bOk = false;
    }
    // Métodos públicos
    public int Init(bool bInsertar)
    {
        // Re-running Init first frees any list built by a previous call; End does nothing if the
        // object was never initialised.
        End();
        //%libera por si acaso:
        BorraVars();
        m_bOk = true;
        // Both flags are read once here, so a change in the preferences takes effect only on the
        // next Init.
        m_bConCaras3D = Globals.g_pPreferencias.GetConCaras3D();
        m_bFrameadoAdaptativo = Globals.g_pPreferencias.GetConFrameadoAdaptativo();
        //%Se fuerza a false el frameado adaptativo si se trabaja con la capa 2D
        if (!m_bConCaras3D)
        {
            m_bFrameadoAdaptativo = false;
        }
        CInfoCMsb pInfoMsb = null;
        string pszFichero = "DATA\\ANIMS\\SECUENCIAS3D.MSB";
        CMsb pMsb = null;
        pInfoMsb = Globals.g_pGestorCMsb.LoadMsbDesdeFichero(pszFichero,
            CSistemaFicheros.TTipoAcceso.TA_INSTALLATION_RELATIVE);
        // If the file did not load, pMsb stays null and the manager ends up with an empty list,
        // and Init still returns 0 because m_bOk was already set above.
        if (pInfoMsb != null)
            pMsb = pInfoMsb.GetMsb();
        // Created before the null checks so the lookups always have a list to walk, even when it
        // stays empty.
        m_ListaSecuenciasGestor = new CLinkedListPtr<TSecuencia3DGestorCompleta>();
        // pMsb can be null here when the file failed to load, so both the lookup and the loop
        // below are guarded.
        if (pMsb != null)
            pMsb = pMsb.FindKey("SECUENCIAS");
        int iNumParejas;
        TSecuencia3DGestorCompleta pSecuenGestor;
        CMsb pMsbNodeI;
        CMsb pMsbNodeDesplazamiento;
        string pszTemp;
        int iIdSecuencia;
        int x;
        if (pMsb != null)
        {
            // One sequence per indexed child of SECUENCIAS, kept in file order; that position is
            // also the index Set_AspectoSecuencia uses into m_AspectosSecuencia.
            for (iNumParejas = pMsb.GetNumIndexed(), x = 0; x < iNumParejas; ++x)
            {
                pMsbNodeI = pMsb.GetByIndex(x);
                pSecuenGestor = new TSecuencia3DGestorCompleta();
                pSecuenGestor.Lista = new CDynamicSet<TSecuencia3DGestor>((int)ANIM_CARACTER.TOTAL_ANIMACIONES);
                pSecuenGestor.Aspecto = 0;  //% Conviene poner un valor coherente

                // Appended before it is filled; the list holds the reference, so the fields set
                // below are seen through it.
                m_ListaSecuenciasGestor.InsUltimo(pSecuenGestor);
                CMsb.INIT_STR(pMsbNodeI, "ID", out pszTemp, "");
                // The ID token becomes the IdSec3D that every lookup by id compares against.
                iIdSecuencia = TablaSecuencias3D.GetIdSecuencia3DPorToken(pszTemp);
                CMsb.INIT_STR(pMsbNodeI, "GRL", out pszTemp, "");


                // DESPLAZAMIENTO holds two indexed ints, X first and then Y; without the key both
                // offsets stay 0.
                pMsbNodeDesplazamiento = pMsbNodeI.FindKey("DESPLAZAMIENTO");
                pSecuenGestor.m_DespX = 0;
                pSecuenGestor.m_DespY = 0;
                if (pMsbNodeDesplazamiento != null)
                {
                    pSecuenGestor.m_DespX = pMsbNodeDesplazamiento.GetByIndex(0).GetInt();
                    pSecuenGestor.m_DespY = pMsbNodeDesplazamiento.GetByIndex(1).GetInt();
                }
                // With bInsertar, one aspect record holding aspect 0 is appended per sequence,
                // keeping m_AspectosSecuencia aligned with the list. With it false, nothing is
                // added, and the set must already hold one record per sequence, or receive them
                // through Serialise, before Set_AspectoSecuencia indexes it.
                if (bInsertar)
                {
                    TAspectoSecuenciaGestor aspecto = new TAspectoSecuenciaGestor();
                    aspecto.iIdAspecto = 0;
                    m_AspectosSecuencia.Inserta(aspecto);
                }

                if (GetConCaras3D())
                {
                    string pszAbi;
                    CMsb.INIT_STR(pMsbNodeI, "ABI", out pszAbi, "");
                    CDatosAnimacion3d pDatosAnimSecuen = new CDatosAnimacion3d();
                    // The ABI value X gives the path DIRFILEABI followed by X.ABI, formatted with
                    // the invariant culture.
                    string pszAbiPath = System.String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "{0}{1}.ABI", Base.DIRFILEABI, pszAbi);
                    // One CSecuencia3D per sequence, shared by all of its animation entries;
                    // DestruirListaSecuencias ends it once, through element 0.
                    CSecuencia3D pSecuencia3D = new CSecuencia3D();
                    pSecuencia3D.Init(pszAbiPath);
                    uint iNumAnimSecuen = (uint)(ANIM_CARACTER.TOTAL_ANIMACIONES);
                    uint i;
                    // Entry i stores animation i, so an animation id can be used directly as an
                    // index into Lista, as Get_NumFramesSecuencia3D does.
                    for (i = 0; i < iNumAnimSecuen; ++i)
                    {
                        TSecuencia3DGestor secuenGestor = new TSecuencia3DGestor();

                        secuenGestor.Secuencia.IdSec3D = iIdSecuencia;
                        secuenGestor.Secuencia.IdAnimacion = (int)i;
                        secuenGestor.pSecuencia3D = pSecuencia3D;
                        secuenGestor.m_pBitmapSinCaras3D = null;
                        secuenGestor.Secuencia.uFrameActual = 0;
                        secuenGestor.Secuencia.uFramesTransicion = 0;
                        secuenGestor.uTotalFrames = pSecuencia3D.GetAnimationFrames(i);
                        secuenGestor.Secuencia.bCacheable = false;
                        secuenGestor.uFramesCacheados = 0;
                        secuenGestor.m_ListaBitmapsCacheados = null;
                        secuenGestor.uFramesCacheadosZoom = 0;
                        secuenGestor.m_ListaBitmapsCacheadosZoom = null;
                        pSecuenGestor.Lista.Inserta(secuenGestor);
                    }
                    if (pDatosAnimSecuen != null)
                    {
                        pDatosAnimSecuen = null;
                    }
                }
                else
                {
                    //% Si NO hay caras, por cojones sólo hay 1 animación.
                    TSecuencia3DGestor secuenGestor = new TSecuencia3DGestor();
                    // The 2D entry sits at index 0 with one frame and no CSecuencia3D;
                    // Get_IdSecuencia3D uses that null pSecuencia3D to recognise the 2D case.
                    secuenGestor.Secuencia.IdSec3D = iIdSecuencia;
                    secuenGestor.Secuencia.IdAnimacion = (int)ANIM_CARACTER.QUIETO;
                    secuenGestor.pSecuencia3D = null;
                    secuenGestor.m_pBitmapSinCaras3D = null;
                    secuenGestor.Secuencia.uFrameActual = 0;
                    secuenGestor.Secuencia.uFramesTransicion = 0;
                    secuenGestor.uTotalFrames = 1;
                    secuenGestor.Secuencia.bCacheable = false;
                    secuenGestor.uFramesCacheados = 0;
                    secuenGestor.m_ListaBitmapsCacheados = null;
                    secuenGestor.uFramesCacheadosZoom = 0;
                    secuenGestor.m_ListaBitmapsCacheadosZoom = null;
                    pSecuenGestor.Lista.Inserta(secuenGestor);
                }
            }//%del for
        }//%del if

        // The parsed file is released once every value needed has been copied out of it.
        Globals.g_pGestorCMsb.UnLoadMsb(pInfoMsb);
        if (!IsOk())
            return 1;
        return 0;
    }
    public virtual void End()
    {
        if (m_bOk)
        {
            LiberaVars();
            m_bOk = false;
        }
    }
    public bool GetConCaras3D()
    {
        return m_bConCaras3D;
    }
    public bool GetFrameadoAdaptativo()
    {
        return m_bFrameadoAdaptativo;
    }
    /// <summary>
    /// Returns -1 when no sequence has IdSec, 0 in 2D mode (where only QUIETO exists, at index 0),
    /// and otherwise the id mapped from the animation name pszSec. The walk stops at the first
    /// match because GetAnimationIdForName never returns -1; unknown names fall back to QUIETO.
    /// </summary>
    public int Get_IdSecuencia3D(int IdSec, string pszSec)
    {
        int retIdAnimSecuen = -1;
        // The shared iterator is reset here and released with End before returning, so no caller
        // may be in the middle of a walk with it.
        m_TSecuencia3DGestorCompleta_Iter.Set(m_ListaSecuenciasGestor);
        CDynamicSet<TSecuencia3DGestor> pListaAnimaciones3d = null;
        while (retIdAnimSecuen == -1 && !m_TSecuencia3DGestorCompleta_Iter.IsAtEnd)
        {
            pListaAnimaciones3d = ((TSecuencia3DGestorCompleta)m_TSecuencia3DGestorCompleta_Iter).Lista;
            if (pListaAnimaciones3d != null)
            {
                if (pListaAnimaciones3d.GetElem(0).Secuencia.IdSec3D == IdSec)
                {
                    if (pListaAnimaciones3d.GetElem(0).pSecuencia3D != null)
                    {
                        retIdAnimSecuen = CSecuencia3D.GetAnimationIdForName(pszSec);
                        //%De vuelta el ID de animación dentro del objeto Secuencia 3D a partir de su nombre.
                    }
                    else
                    {
                        retIdAnimSecuen = 0;
                    }
                }
            }
            m_TSecuencia3DGestorCompleta_Iter++;
        }
        m_TSecuencia3DGestorCompleta_Iter.End();
        return retIdAnimSecuen;
    }
    /// <summary>
    /// Returns uTotalFrames of animation IdAnim in sequence IdSec, or -1 if no sequence matches.
    /// IdAnim indexes Lista directly, so in 2D mode only 0 is a valid index. A match ends the walk
    /// even when its count is 0.
    /// </summary>
    public int Get_NumFramesSecuencia3D(int IdSec, int IdAnim)
    {
        int retIdAnimSecuen = -1;
        m_TSecuencia3DGestorCompleta_Iter.Set(m_ListaSecuenciasGestor);
        CDynamicSet<TSecuencia3DGestor> pListaAnimaciones3d = null;
        while (retIdAnimSecuen == -1 && !m_TSecuencia3DGestorCompleta_Iter.IsAtEnd)
        {
            pListaAnimaciones3d = ((TSecuencia3DGestorCompleta)m_TSecuencia3DGestorCompleta_Iter).Lista;
            if (pListaAnimaciones3d != null)
            {
                if (pListaAnimaciones3d.GetElem(0).Secuencia.IdSec3D == IdSec)
                {
                    retIdAnimSecuen = (int)pListaAnimaciones3d.GetElem(IdAnim).uTotalFrames;
                }
            }
            m_TSecuencia3DGestorCompleta_Iter++;
        }
        m_TSecuencia3DGestorCompleta_Iter.End();
        return retIdAnimSecuen;
    }
    /// <summary>
    /// In 2D mode this returns 0 without searching. Otherwise it returns the X offset read from
    /// DESPLAZAMIENTO for the first sequence with IdSec, or 0 when none matches.
    /// </summary>
    public int GetDesplazamientoX(uint IdSec)
    {
        int retDesplazamientoX = 0;
        if (m_bConCaras3D)
        {
            TSecuencia3DGestorCompleta pSecGestorComp = null;
            TSecuencia3DGestor PSecGestor = null;
            bool bEncontrado = false;
            m_TSecuencia3DGestorCompleta_Iter.Set(m_ListaSecuenciasGestor);
            while (!m_TSecuencia3DGestorCompleta_Iter.IsAtEnd && bEncontrado == false)
            {
                pSecGestorComp = ((TSecuencia3DGestorCompleta)m_TSecuencia3DGestorCompleta_Iter);
                CDynamicSet<TSecuencia3DGestor> pListaAnimaciones3d = pSecGestorComp.Lista;
                PSecGestor = null;
                PSecGestor = pListaAnimaciones3d.GetElem(0);
                if (PSecGestor != null)
                {
                    if (PSecGestor.Secuencia.IdSec3D == IdSec)
                    {
                        retDesplazamientoX = pSecGestorComp.m_DespX;
                        bEncontrado = true;
                    }
                }
                m_TSecuencia3DGestorCompleta_Iter++;
            }
            m_TSecuencia3DGestorCompleta_Iter.End();
        }
        return retDesplazamientoX;
    }
    /// <summary>
    /// Same search as GetDesplazamientoX, returning the Y offset.
    /// </summary>
    public int GetDesplazamientoY(uint IdSec)
    {
        int retDesplazamientoY = 0;
        if (m_bConCaras3D)
        {
            TSecuencia3DGestorCompleta pSecGestorComp = null;
            TSecuencia3DGestor PSecGestor = null;
            bool bEncontrado = false;
            m_TSecuencia3DGestorCompleta_Iter.Set(m_ListaSecuenciasGestor);
            while (!m_TSecuencia3DGestorCompleta_Iter.IsAtEnd && bEncontrado == false)
            {
                pSecGestorComp = ((TSecuencia3DGestorCompleta)m_TSecuencia3DGestorCompleta_Iter);
                CDynamicSet<TSecuencia3DGestor> pListaAnimaciones3d = pSecGestorComp.Lista;
                PSecGestor = null;
                PSecGestor = pListaAnimaciones3d.GetElem(0);
                if (PSecGestor != null)
                {
                    if (PSecGestor.Secuencia.IdSec3D == IdSec)
                    {
                        retDesplazamientoY = pSecGestorComp.m_DespY;
                        bEncontrado = true;
                    }
                }
                m_TSecuencia3DGestorCompleta_Iter++;
            }
            m_TSecuencia3DGestorCompleta_Iter.End();
        }
        return retDesplazamientoY;
    }
    /// <summary>
    /// Finds the first sequence with IdSec, records iAspecto for it and applies it to its
    /// CSecuencia3D.
    /// </summary>
    public bool Set_AspectoSecuencia(uint IdSec, int iAspecto)
    {
        if (IsOk())
        {
            bool bEncontrado = false;
            m_TSecuencia3DGestorCompleta_Iter.Set(m_ListaSecuenciasGestor);
            // i counts list positions and is the index written into m_AspectosSecuencia.
            int i = 0;
            while (!m_TSecuencia3DGestorCompleta_Iter.IsAtEnd && bEncontrado == false)
            {
                CDynamicSet<TSecuencia3DGestor> pListaAnimaciones3d = ((TSecuencia3DGestorCompleta)m_TSecuencia3DGestorCompleta_Iter).Lista;
                if (pListaAnimaciones3d != null)
                {
                    if (pListaAnimaciones3d.GetElem(0).Secuencia.IdSec3D == IdSec)
                    {
                        bEncontrado = true;
                        // Only a real change clears the cached bitmaps; the material is applied
                        // below in either case.
                        if (iAspecto != ((TSecuencia3DGestorCompleta)m_TSecuencia3DGestorCompleta_Iter).Aspecto)
                        {
                            //% cambiar el aspecto y destruir el caché entero
                            ((TSecuencia3DGestorCompleta)m_TSecuencia3DGestorCompleta_Iter).Aspecto = iAspecto;

                            // A second iterator is needed because the first still marks the
                            // matched entry, which is read again after this walk. Every entry with
                            // this IdSec3D has its normal and zoom caches emptied and their counts
                            // reset to 0.
                            m_TSecuencia3DGestorCompleta_Iter2.Set(m_ListaSecuenciasGestor);
                            pListaAnimaciones3d = null;
                            while (!m_TSecuencia3DGestorCompleta_Iter2.IsAtEnd)
                            {
                                pListaAnimaciones3d = ((TSecuencia3DGestorCompleta)m_TSecuencia3DGestorCompleta_Iter2).Lista;
                                if (pListaAnimaciones3d.GetElem(0).Secuencia.IdSec3D == IdSec)
                                {
                                    int x = pListaAnimaciones3d.Cuenta();
                                    TSecuencia3DGestor pSecGestor = null;
                                    while (--x >= 0)
                                    {
                                        pSecGestor = pListaAnimaciones3d.GetElem(x);
                                        if (pSecGestor.m_ListaBitmapsCacheados != null &&
                                            pSecGestor.uFramesCacheados > 0)
                                        {
                                            for (int j = 0; j < pSecGestor.uFramesCacheados; ++j)
                                            {
                                                pSecGestor.m_ListaBitmapsCacheados.GetElem(j);
                                            }
                                            pSecGestor.m_ListaBitmapsCacheados.Vacia();
                                            pSecGestor.uFramesCacheados = 0;
                                            pSecGestor.m_ListaBitmapsCacheados = null;
                                        }
                                        if (pSecGestor.m_ListaBitmapsCacheadosZoom != null &&
                                            pSecGestor.uFramesCacheadosZoom > 0)
                                        {
                                            for (int j = 0; j < pSecGestor.uFramesCacheadosZoom; ++j)
                                            {
                                                pSecGestor.m_ListaBitmapsCacheadosZoom.GetElem(j);
                                            }
                                            pSecGestor.m_ListaBitmapsCacheadosZoom.Vacia();
                                            pSecGestor.uFramesCacheadosZoom = 0;
                                            pSecGestor.m_ListaBitmapsCacheadosZoom = null;
                                        }
                                    }
                                }
                                m_TSecuencia3DGestorCompleta_Iter2++;
                            }
                            m_TSecuencia3DGestorCompleta_Iter2.End();
                        }
                        // Reached for both new and unchanged aspects, so passing the current
                        // aspect still pushes it to the face. In 2D mode pSecuencia3D is null and
                        // only the stored values change.
                        CSecuencia3D pSecuencia3D = ((TSecuencia3DGestorCompleta)m_TSecuencia3DGestorCompleta_Iter).Lista.GetElem(0).pSecuencia3D;
                        if (pSecuencia3D != null)
                            pSecuencia3D.SetMaterial_Aspecto(iAspecto);
                        // Stores the aspect at the sequence's list position, which is what
                        // Serialise saves.
                        m_AspectosSecuencia.GetpElem(i).iIdAspecto = iAspecto;
                    }
                }
                m_TSecuencia3DGestorCompleta_Iter++;
                i++;
            }
            m_TSecuencia3DGestorCompleta_Iter.End();
        }
        // The result is true whether or not IdSec matched, and also before Init.
        return true;
    }
    public uint Get_FramesTransicion()
    {
        return m_uFramesTransicion;
    }
    public void Set_FramesTransicion(uint uFrames)
    {
        // Only stored here; BorraVars resets it to 0 at each Init.
        m_uFramesTransicion = uFrames;
    }
    /// <summary>
    /// Reapplies each stored aspect to the sequence at the same list position, for example after
    /// Serialise has replaced m_AspectosSecuencia. Example: a record holding aspect 2 at position 1
    /// advances a fresh iterator once, reaches the second sequence and calls Set_AspectoSecuencia
    /// with its IdSec3D and 2. Init left Aspecto at 0, so that sequence's caches are cleared and
    /// its material is set.
    /// </summary>
    public void RellenarAspectosPostCarga()
    {
        m_TAspectoSecuenciaGestor_Set_Iter.Set(m_AspectosSecuencia);
        int i = 0;
        while (!m_TAspectoSecuenciaGestor_Set_Iter.IsAtEnd)
        {
            TAspectoSecuenciaGestor aspecto = (TAspectoSecuenciaGestor)m_TAspectoSecuenciaGestor_Set_Iter;
            //% Ya tenemos los datos del GestorGeneral3D con los aspectos por defecto de cada animación.
            CDynamicSet<TSecuencia3DGestor> pListaAnimaciones3d = null;
            m_TSecuencia3DGestorCompleta_Iter.Set(m_ListaSecuenciasGestor);
            // Walks from the start to position i for every record, so the pass grows with the
            // square of the sequence count; records past the end of the list are skipped.
            for (int j = 0; !m_TSecuencia3DGestorCompleta_Iter.IsAtEnd && j < i; j++)
            {
                m_TSecuencia3DGestorCompleta_Iter++;
            }
            if (!m_TSecuencia3DGestorCompleta_Iter.IsAtEnd)
            {
                pListaAnimaciones3d = ((TSecuencia3DGestorCompleta)m_TSecuencia3DGestorCompleta_Iter).Lista;
                CSecuencia3D pSecuencia3D = pListaAnimaciones3d.GetElem(0).pSecuencia3D;
                // Set_AspectoSecuencia resets and ends the same shared iterator, so nothing here
                // reads it after this call; the End below only releases it again.
                bool bResul = Set_AspectoSecuencia((uint)pListaAnimaciones3d.GetElem(0).Secuencia.IdSec3D,
                    aspecto.iIdAspecto);
            }
            m_TSecuencia3DGestorCompleta_Iter.End();
            // The aspect iterator keeps its place because Set_AspectoSecuencia never touches it.
            m_TAspectoSecuenciaGestor_Set_Iter++;
            i++;
        }
        m_TAspectoSecuenciaGestor_Set_Iter.End();
    }
    // Métodos privados
    private void DestruirListaSecuencias()
    {
        m_TSecuencia3DGestorCompleta_Iter.Set(m_ListaSecuenciasGestor);
        CDynamicSet<TSecuencia3DGestor> pListaAnimaciones3d = null;
        while (!m_TSecuencia3DGestorCompleta_Iter.IsAtEnd)
        {
            pListaAnimaciones3d = ((TSecuencia3DGestorCompleta)m_TSecuencia3DGestorCompleta_Iter).Lista;
            int x = pListaAnimaciones3d.Cuenta();
            TSecuencia3DGestor pSecGestor = null;
            // Walks backwards so that element 0, which holds the same CSecuencia3D as its
            // siblings, is handled last; ending the object there ends it once per sequence.
            while (--x >= 0)
            {
                pSecGestor = pListaAnimaciones3d.GetElem(x);
                if (pSecGestor.m_ListaBitmapsCacheados != null &&
                    pSecGestor.uFramesCacheados > 0)
                {
                    for (uint i = 0; i < pSecGestor.uFramesCacheados; ++i)
                    {
                        pSecGestor.m_ListaBitmapsCacheados.GetElem((int)i);
                    }
                    pSecGestor.m_ListaBitmapsCacheados.Vacia();
                    pSecGestor.m_ListaBitmapsCacheados = null;
                }
                if (pSecGestor.m_ListaBitmapsCacheadosZoom != null &&
                    pSecGestor.uFramesCacheadosZoom > 0)
                {
                    for (uint i = 0; i < pSecGestor.uFramesCacheadosZoom; ++i)
                    {
                        pSecGestor.m_ListaBitmapsCacheadosZoom.GetElem((int)i);
                    }
                    pSecGestor.m_ListaBitmapsCacheadosZoom.Vacia();
                    pSecGestor.m_ListaBitmapsCacheadosZoom = null;
                }
                if (x == 0 && pSecGestor.pSecuencia3D != null)
                {
                    pSecGestor.pSecuencia3D.End();
                    pSecGestor.pSecuencia3D = null;
                }
                pSecGestor = null;
            }
            m_TSecuencia3DGestorCompleta_Iter++;
            pListaAnimaciones3d = null;
        }
        m_TSecuencia3DGestorCompleta_Iter.End();
        m_ListaSecuenciasGestor.Vaciar();
    }
    private void BorraVars()
    {
        // The list is left null; Init then creates a new one.
        m_ListaSecuenciasGestor = null;
        m_uFramesTransicion = 0;
    }
    /// <summary>
    /// The list is destroyed through its entries before the reference is dropped, and the aspect
    /// records are emptied too, so a later Init(false) starts with an empty set.
    /// </summary>
    private void LiberaVars()
    {
        DestruirListaSecuencias();
        m_ListaSecuenciasGestor = null;
        m_AspectosSecuencia.Vacia();
    }
    private bool IsOk()
    {
        return m_bOk;
    }
    /// <summary>
    /// Only the aspect records pass through the reader/writer; the sequence list is rebuilt by
    /// Init, and RellenarAspectosPostCarga is what applies loaded records to it.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        m_AspectosSecuencia = _pRW.savSerialiseSet(m_AspectosSecuencia);
        return 0;
    }
    private const int FRAMES_TRANSICION = 5;
    // atributos
    private CLinkedListPtr<TSecuencia3DGestorCompleta> m_ListaSecuenciasGestor;
    private bool m_bConCaras3D;
    private bool m_bFrameadoAdaptativo;
    private uint m_uFramesTransicion;
    private bool m_bOk;
    /// <summary>
    /// Shared by every lookup, so walks must not overlap on it; for that reason
    /// Set_AspectoSecuencia uses m_TSecuencia3DGestorCompleta_Iter2 for its nested walk.
    /// </summary>
    private CLinkedListPtrIterator<TSecuencia3DGestorCompleta> m_TSecuencia3DGestorCompleta_Iter =
        new CLinkedListPtrIterator<TSecuencia3DGestorCompleta>();
    private CLinkedListPtrIterator<TSecuencia3DGestorCompleta> m_TSecuencia3DGestorCompleta_Iter2 =
        new CLinkedListPtrIterator<TSecuencia3DGestorCompleta>();
    private CDynamicSetIterator<TAspectoSecuenciaGestor> m_TAspectoSecuenciaGestor_Set_Iter =
        new CDynamicSetIterator<TAspectoSecuenciaGestor>();
    /// <summary>
    /// One aspect record per sequence, in list order.
    /// </summary>
    private CDynamicSet<TAspectoSecuenciaGestor> m_AspectosSecuencia =
        new CDynamicSet<TAspectoSecuenciaGestor>();
}
