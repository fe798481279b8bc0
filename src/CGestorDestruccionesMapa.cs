/// <summary>
/// Owns the destruction states of one scene: per-camera data for each destruction, the list of
/// destructions switched on, and the masks each camera starts with switched off. It is only usable
/// once Load has set the associated scene.
/// </summary>
public class CGestorDestruccionesMapa
{
    public CArrayDin<CDestruccionesMapa> m_adDestrucciones = new(); //! Array de destrucciones que contiene este escenario. Las destrucciones de los escenarios zenitales se referencian en los escenarios de primera persona.
    public CEscenarioMundoVisual m_pEscenarioAsociado; //! Escenario donde se usa la destruccion.

    // Array que contiene los ids de todas las mascaras que estan por defecto apagadas en cada camara
    public CArrayDin<CArrayDin<uint>> m_adadMascarasApagadasPorCamara = new();
    public CArrayDin<bool> m_adCamarasTraducidas = new();   //! Numero de camaras que tiene este escenario

    public CArrayDin<uint> m_adDestruccionesEncendidas = new();  // Array con las destrucciones encendidas

    /// <summary>
    /// Does nothing unless a scene is associated. The masks-off-per-camera array is not released
    /// here.
    /// </summary>
    public void End()
    {
        if (IsOk())
        {
            m_pEscenarioAsociado = null;

            m_adCamarasTraducidas.End();
            m_adDestruccionesEncendidas.End();
            m_adDestrucciones.End();
            m_adDestruccionesEncendidas.End();
        }
    }
    /// <summary>
    /// Readiness depends only on the associated scene, which the loader sets last and only when the
    /// whole file loaded without error.
    /// </summary>
    public bool IsOk()
    {
        return m_pEscenarioAsociado != null;
    }
    public uint GetNumDestrucciones()
    {
        return m_adDestrucciones.Size();
    }
    /// <summary>
    /// uId is a position in the destruction array, as returned by GetId, not a value stored in the
    /// file.
    /// </summary>
    public CDestruccionesMapa GetDestruccion(uint uId)
    {
        return m_adDestrucciones[uId];
    }
    public bool CamaraTraducida(uint uCamara)
    {
        return m_adCamarasTraducidas[uCamara];
    }

    /// <summary>
    ///  Enciende la destruccion con el id parametro
    /// </summary>
    /// <param name="uId">Id de la destruccion que se quiere encender</param>
    /// <returns>Falso si ha habido un error</returns>
    public bool Enciende(uint uId)
    {
        bool bExito = true;
        if (IsOk())
        {
            bool bEncontrada = false;
            // Comprueba que la destruccion no este ya encendida
            for (uint i = 0; i < GetNumEncendidas(); i++)
            {
                if (GetEncendida(i) == uId)
                {
                    bEncontrada = true;
                    break;
                }
            }

            if (!bEncontrada)
            {
                // La añade a las encendidas
                int id = m_adDestruccionesEncendidas.Add(1);
                if (id >= 0)
                {
                    m_adDestruccionesEncendidas[(uint)id] = uId;
                }
                else
                {
                    bExito = false;
                }

                //Si le escenario es zenital, aplica los cambios en todas las camaras del escenario
                //Cuando el escenario es de primera persona, los cambios se aplican cuando la camara se selecciona
                if (m_pEscenarioAsociado.GetType() == 1)
                {
                    CGestorPegotesMapa conMgrPegote = m_pEscenarioAsociado.GetGestorPegotes();

                    // The loop stops at the first camera that fails, so later cameras keep their
                    // previous state.
                    for (uint i = 0; i < m_pEscenarioAsociado.GetNumCamaras() && bExito; i++)
                    {
                        CCamaraEscenarioVisual pCamara = m_pEscenarioAsociado.Camara(i);

                        if (pCamara != null && !pCamara.EsZenital() && pCamara.IsMasksLoaded() && CamaraTraducida(i))
                            bExito = Ejecuta(uId, i, pCamara, conMgrPegote);
                    }
                }
            }
        }
        else
        {
            bExito = false;
        }

        return bExito;
    }

    /// <summary>
    /// Returns false when the id was not on, as well as on error. Because removing a destruction
    /// cannot be undone piece by piece, every camera is rebuilt from scratch with the destructions
    /// still on.
    /// </summary>
    public bool Apaga(uint uId)
    {
        bool bExito = false;
        if (IsOk())
        {
            for (uint i = 0; i < GetNumEncendidas() && !bExito; i++)
            {
                if (GetEncendida(i) == uId)
                {
                    m_adDestruccionesEncendidas.Del(i);
                    bExito = true;
                }
            }

            // Si se ha apagado la destruccion, se es zenital, se aplican los cambios en todas las camaras con las destrucciones que queden encendidas.
            if (bExito && m_pEscenarioAsociado.GetType() == 1)
            {
                // EjecutaDestrucciones runs in the loop's increment step, once per camera, and the
                // condition stops the loop at the first failure. With zero cameras the result
                // stays true from the removal.
                for (uint i = 0; i < m_pEscenarioAsociado.GetNumCamaras() && bExito; bExito = EjecutaDestrucciones(i), i++) ;
            }
        }

        return bExito;
    }

    /// <summary>
    /// Método que aplica todas las destrucciones que estén encendidas en la camara parámetro. Limpia primero las destrucciones volviendo a apagar las necesarias de los volúmenes, nativas y pegotes; y luego las aplica
    /// </summary>
    /// <param name="uCamara">Camara donde se aplican los cambios</param>
    /// <returns>Falso si ha habido un error</returns>
    public bool EjecutaDestrucciones(uint uCamara)
    {
        bool bExito = true;
        if (IsOk())
        {
            //Si el escenario es zenital, aplica los cambios en la camara indicada
            //Cuando el escenario es de primera persona, los cambios se aplican cuando la cámara se selecciona
            //Y se extraen los volúmenes pertinentes del escenario zenital
            if (m_pEscenarioAsociado.GetType() == 1)
            {
                CCamaraEscenarioVisual pCam = m_pEscenarioAsociado.Camara(uCamara);

                // A zenithal camera or an untranslated camera is reported as a failure, not
                // skipped.
                if (pCam != null && !pCam.EsZenital() && CamaraTraducida(uCamara))
                {
                    // Activar las mascaras que estaban desactivadas aun cuando el patch este apagado
                    for (uint i = 0; i < pCam.GetNumMascarasVolumen() && bExito; i++)
                    {
                        CMascarasVolumenCamara p4v = pCam.GetMascaraVolumen(i);
                        if (p4v != null)
                        {
                            for (uint j = 0; j < p4v.GetNumMascaras() && bExito; j++)
                            {
                                if (p4v.GetMascara(j) != null)
                                {
                                    // Las activa siempre, se desactivan luego
                                    p4v.GetMascara(j).SetActiva(true);
                                }
                                else
                                {
                                    bExito = false;
                                }
                            }
                        }
                    }

                    // Desactivar mascaras por defecto que no deben estar activadas inicialmente
                    for (uint i = 0; i < GetNumApagadasComienzo(uCamara) && bExito; i++)
                    {
                        uint uDatosMascara4v = GetApagadasComienzo(uCamara)[i];

                        // El id del volumen en el escenario son los MSBs y el de la mascara son los LSBs
                        CMascarasVolumenCamara p4v = pCam.GetMascaraVolumen(uDatosMascara4v >> 16);
                        if (p4v != null)
                            p4v.GetMascara(uDatosMascara4v & 0xFFFF).SetActiva(false);
                        else
                            bExito = false;
                    }

                    // Limpia las destrucciones del pegote.
                    CGestorPegotesMapa pConMgrPegote = m_pEscenarioAsociado.GetGestorPegotes();
                    // This overwrites bExito, so a failure from the mask steps above is lost if
                    // this call succeeds.
                    bExito = pConMgrPegote.LimpiaDestrucciones(uCamara);
                        
                    //Y aplica las que tiene que aplicar

                    // Volver a aplicar las destrucciones
                    for (uint i = 0; i < GetNumEncendidas() && bExito; i++)
                        bExito = Ejecuta(GetEncendida(i), uCamara, pCam, pConMgrPegote);
                }
                else
                    bExito = false;
            }
        }
        else
            bExito = false;

        return bExito;
    }

    /// <summary>
    /// Compares at most 32 characters, ignoring case, which matches the 32-byte name field in the
    /// file. Returns the first match, or -1 when nothing matches or no scene is associated.
    /// </summary>
    public int GetId(string pszNombre)
    {
        int ret = -1;
        if (IsOk())
        {
            for (uint i = 0; i < m_adDestrucciones.Size(); i++)
            {
                if (Base.strnicmp(pszNombre, m_adDestrucciones[i].GetName(), 32) == 0)
                {
                    ret = (int)i;
                    break;
                }
            }
        }
        return ret;
    }
    /// <summary>
    /// Applies one destruction to one camera in a fixed order: decals off, decals on, masks off,
    /// masks on. Anything listed both as off and as on ends up on. Decals switched on here are
    /// marked as coming from a destruction, so LimpiaDestrucciones can remove them.
    /// </summary>
    protected bool Ejecuta(uint uId, uint uCamara, CCamaraEscenarioVisual pCamara, CGestorPegotesMapa pPegotes)
    {
        bool bExito = true;
        if (IsOk())
        {
            if (pCamara != null)
            {
                CDestruccionesMapa.TInformacionPorCamara tInf = GetDestruccion(uId).GetInformacionCamara(uCamara);

                // Apagar todos los pegotes que tienen que estar apagados
                for (uint j = 0; j < tInf.Pegotes.aduApagados.Size() && bExito; j++)
                {
                    bExito = pPegotes.Apaga(tInf.Pegotes.aduApagados[j], uCamara);
                }

                // Encender los pegotes que tienen que estar encendidos
                for (uint j = 0; j < tInf.Pegotes.aduEncendidos.Size() && bExito; j++)
                {
                    bExito = pPegotes.Enciende(tInf.Pegotes.aduEncendidos[j], uCamara, true);
                }

                // Desactivar las mascaras que tienen que estar apagadas
                for (uint j = 0; j < tInf.Mascaras.aduApagadas.Size() && bExito; j++)
                {
                    // Mascara del MapManager
                    uint uMascara = tInf.Mascaras.aduApagadas[j];

                    CMascarasVolumenCamara p4v = pCamara.GetMascaraVolumen(uMascara >> 16);
                    if (p4v != null)
                    {
                        // Desactivo la máscara
                        p4v.GetMascara(uMascara & 0xFFFF).SetActiva(false);

                        // El id del volumen en el escenario son los MSBs y el de la mascara son los LSBs
                        p4v.RecalcRectMapa((int)uCamara);
                    }
                    else
                        bExito = false;
                }

                // Activar las mascaras que tienen que estar encendidas
                for (uint j = 0; j < tInf.Mascaras.aduEncendidas.Size() && bExito; j++)
                {
                    uint uMascara = tInf.Mascaras.aduEncendidas[j];
                    CMascarasVolumenCamara p4v = pCamara.GetMascaraVolumen(uMascara >> 16);
                    if (p4v != null)
                    {
                        // Activo la máscara
                        p4v.GetMascara(uMascara & 0xFFFF).SetActiva(true);

                        // El id del volumen en el escenario son los MSBs y el de la mascara son los LSBs
                        p4v.RecalcRectMapa((int)uCamara);
                    }
                    else
                        bExito = false;
                }
            }
        }
        else
            bExito = false;

        return bExito;
    }
    protected CDestruccionesMapa Destruccion(uint uId)
    {
        return m_adDestrucciones[uId];
    }
    protected uint GetNumEncendidas()
    {
        return m_adDestruccionesEncendidas.Size();
    }
    protected uint GetEncendida(uint uId)
    {
        return m_adDestruccionesEncendidas[uId];
    }

    //! Devuelve el numero de mascaras que tienen que estar apagadas a priori en la camara especificada
    protected uint GetNumApagadasComienzo(uint uCamara)
    {
        return m_adadMascarasApagadasPorCamara[uCamara].Size();
    }
    //! Devuelve el array con los ids de todas las mascaras que tienen que estar apagadas a priori en la camara especificada
    protected CArrayDin<uint> GetApagadasComienzo(uint uCamara)
    {
        return m_adadMascarasApagadasPorCamara[uCamara];
    }
    //! Devuelve el array de mascaras que tienen que estar apagadas a priori en la camara especificada. Editable
    protected CArrayDin<uint> ApagadasComienzo(uint uCamara)
    {
        return m_adadMascarasApagadasPorCamara[uCamara];
    }

    /// <summary>
    /// Traduce todos los cambios de la camara especificada si no se habian traducido ya.
    /// </summary>
    /// <param name="uCamara">Camara a traducir.</param>
    /// <param name="auTablaConversionLinks">Tabla de conversion a utilizar.</param>
    /// <param name="nLinks">Numero de links en la tabla de conversion.</param>
    public void UpdateFromTablaConversion(uint uCamara, uint[] auTablaConversionLinks, uint nLinks)
    {
        if (!CamaraTraducida(uCamara))
        {
            SetCamaraTraducida(uCamara, true);
            for (uint i = 0; i < GetNumDestrucciones(); i++)
            {
                Destruccion(i).UpdateFromTablaConversion(uCamara, auTablaConversionLinks, nLinks);
            }

            for (uint i = 0; i < GetNumApagadasComienzo(uCamara); i++)
            {
                //Puedo usar el resultado de la tabla para la id original porque de todas formas ya estaba en MSB manager original
                uint uMsbmngr_Original = ApagadasComienzo(uCamara)[i]; /* Esto es un link en el esceanrio Original */
                ApagadasComienzo(uCamara)[i] = auTablaConversionLinks[(int)uMsbmngr_Original];
            }
        }
    }

    private void SetCamaraTraducida(uint uCamara, bool bTraducida)
    {
        m_adCamarasTraducidas[uCamara] = bTraducida;
    }

    //! Carga un array dinámico desde un fichero en el formato estandar. Empieza con un uint32 que indica el número de ids y luego continúa con los ids
    public static int CargaArrayDinamico(CArrayDin<uint> Array, CFichero fEntrada)
    {
        int iErr = 0;
        byte[] buffer = new byte[4];
        uint uTam = 0;
        if (fEntrada.Read(buffer, 4) != 4)
            iErr = 1;

        // Even when the count could not be read, the array is still sized from the buffer
        // contents, which start as zero for a new array. The id loop then does not run because
        // iErr is set.
        uTam = System.BitConverter.ToUInt32(buffer, 0);
        Array.Init(uTam);
        Array.Add(uTam);
        for (uint i = 0; i < uTam && iErr == 0; i++)
        {
            if (iErr == 0 && fEntrada.Read(buffer, 4) != 4)
                iErr = 1;
            else
                Array[i] = System.BitConverter.ToUInt32(buffer, 0);
        }
        return iErr;
    }
}
