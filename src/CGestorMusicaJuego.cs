/*
 * Plays the game's music through the world's physical sound manager, tracking each track twice: a
 * logical index into a name/file table and a physical stream id, where 0 means nothing is playing.
 * Init builds the table from two built-in entries plus the MSB's list, and maps each scenario to a
 * track. After Init succeeds, Activar moves to the normal state, where Run follows the selected
 * scenario's music. PonerMusica and PonerMusicaMomentanea move to the blocked state; a momentary
 * track parks the current one as a paused reserve and resumes it when the momentary one ends or is
 * removed. Serialise saves and restores the playback state but not the tables.
 */
using UnityEngine;

//Hace de wrapper sobre los sonidos fisicos (que ya existen en cada mundo). 
public class CGestorMusicaJuego
{
    /// <summary>
    /// All three markers equal uint.MaxValue, so they compare equal to each other and to a failed
    /// GetIndMusica lookup.
    /// </summary>
    const uint ID_INVALIDO_MUSICA_MOMENTANEA=uint.MaxValue;
    const uint IDL_MUSICA_INVALIDO=uint.MaxValue;
    const uint IDL_NINGUNA_MUSICA=uint.MaxValue;

    public CGestorMusicaJuego()
    {
        m_bOk=false;
    }

    /// <summary>
    /// These entries always fill the first table slots, so DEFECTO is index 0, the fallback
    /// default. GetIndMusica keeps the first match, so these names win over MSB entries with the
    /// same name.
    /// </summary>
    private static readonly TInfoMusicaSt[] st_aMusicasPredefinidas=new TInfoMusicaSt[]{
                    new TInfoMusicaSt("DEFECTO","M_DEFECT.WAV"),
                    new TInfoMusicaSt("ACUCHILLAR","TUT00517.wav")//relativo del directorio de datos.
                };

    //Devuelve error si la musica por defecto indicada en el msb no existe.
    public int Init(CMsb pMsb)
    {
    // Clears any earlier run first, so Init can be called again. BorraVars leaves the state at
    // ST_NO_FUNCIONA, and it stays there unless every step below succeeds.
    End();    

    int iRes=0;

    BorraVars();
    
    uint uInd=0;

//cargo tabla de nombres y archivos

    uint uNumMusicasLog=0;//de las del msb
    uint uNumMusicasPred=(uint)st_aMusicasPredefinidas.Length;
    CMsb pMsbMusicas=null;
    
    if(pMsb!=null) pMsbMusicas=pMsb.FindKey("MUSICAS");//si no lo encuentro no msg xq es optativo
    
    if(pMsbMusicas!=null)uNumMusicasLog=(uint)pMsbMusicas.GetNumIndexed();

    // Example: with 3 MSB entries, the table holds 5 tracks, with the MSB ones at indices 2 to 4.
    m_uCantMusicas=uNumMusicasLog+uNumMusicasPred;

    m_paMusicas=Arrays.NewArray<TInfoMusica>(m_uCantMusicas);

    for(uInd=0;uInd<uNumMusicasPred;uInd++)
    {
        m_paMusicas[uInd].szNombre=st_aMusicasPredefinidas[uInd].pszNombreLog;
        m_paMusicas[uInd].szFile=st_aMusicasPredefinidas[uInd].pszNombreWav;
    }

    if(pMsb!=null)
    {
        for(uInd=0;(uInd<uNumMusicasLog) && (iRes==0);uInd++)
        {
            CMsb p=pMsbMusicas.GetByIndex((int)uInd);
            if(iRes==0)
            {
                // Each MSB entry stores the file at position 0 and the logical name at position 1.
                m_paMusicas[uInd+uNumMusicasPred].szFile=p.GetByIndex(0).GetStr();
                m_paMusicas[uInd+uNumMusicasPred].szNombre=p.GetByIndex(1).GetStr();
            }
        }
    }

//musica por defecto
    uint uIdMusicaPorDefecto=0;
    // With no MSB the default stays index 0 and Init succeeds. With an MSB, a missing key or an
    // unknown name returns 1.
    if(pMsb!=null)
    {
        CMsb pMsbDef=pMsb.FindKey("MUSICA_POR_DEFECTO");
        if(pMsbDef==null) iRes=1;
        if(iRes==0)
        {
            string strDef=pMsbDef.GetStr();
            uIdMusicaPorDefecto=this.GetIndMusica(strDef);
            if(uIdMusicaPorDefecto==IDL_MUSICA_INVALIDO)//no lo encuentra, se cae a la primera
            {
                uIdMusicaPorDefecto=0;
                iRes=1;
            }
        }
    }

//musicas en los escenarios

    if(iRes==0)
    {
        // An empty scenario name takes the default track. An unknown name stores
        // IDL_MUSICA_INVALIDO, which PlayMusica_LL later turns into ST_NO_FUNCIONA.
        int iNumEscenarios=Globals.g_pMundo.GetGestorEscenarios().GetCantEscenarios();
        m_pauMusicasEnEscenarios=new uint[iNumEscenarios];
        for(uInd=0;uInd<(uint)iNumEscenarios;uInd++)
        {
            string szNombreMus=Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario((int)uInd).GetMusica();
            uint iInd=uIdMusicaPorDefecto;
            if(!string.IsNullOrEmpty(szNombreMus))
            {
                iInd=GetIndMusica(szNombreMus);
            }
            m_pauMusicasEnEscenarios[uInd]=iInd;
        }
    }

    m_bOk=(iRes==0);

    // The first successful Init leaves the manager deactivated, so Activar must be called before
    // any music plays.
    if(IsOk())
        m_Estado=TEstado.ST_DESACTIVADO;

    return iRes;
    }

    public void End()
    {
    if(IsOk())
    {
        LiberaVars();
        m_bOk=false;
    }
    }

    //devuelve si el curre esta bien inicializado.
    public bool IsOk()
    {
        return m_bOk;
    }

    public void Run()
    {
    // In ST_NO_FUNCIONA and ST_DESACTIVADO, this and the other public calls do nothing.
    switch(m_Estado)
    {
    case TEstado.ST_NO_FUNCIONA:
    case TEstado.ST_DESACTIVADO:
        break;
    case TEstado.ST_NORMAL:
        Run_Normal();
        break;
    case TEstado.ST_MUSICA_BLOQUEADA:
        Run_MusicaBloqueada();
        break;
    }
    }

//vol 1 - 0. 
    public void SetVolumen(float fVol)
    {
    // Only looped streams that have a physical id get the new volume. The paused reserve is
    // included, so it resumes at this volume.
    SetVolumenMusica_LL(m_MusicaAct,fVol);
    SetVolumenMusica_LL(m_MusicaRes,fVol);
    }

    /// <summary>
    /// Turning music off stops the streams but keeps the logical ids, so turning it back on
    /// restarts the same tracks.
    /// </summary>
    public void SetOpcionMusicaJuegoOnOff(bool bOn)
    {
    switch(m_Estado)
    {
    case TEstado.ST_NO_FUNCIONA:
    case TEstado.ST_DESACTIVADO:
        break;
    case TEstado.ST_NORMAL:
    case TEstado.ST_MUSICA_BLOQUEADA:
        if(bOn)
        {
            PlayDeMusicasLogicas();
        }
        else
        {
            PararMusicasFisicasSonandoActualmente();
        }
        break;
    }
    }
    
    public void Desactivar()
    {
    switch(m_Estado)
    {
    case TEstado.ST_NO_FUNCIONA:
    case TEstado.ST_DESACTIVADO:
        break;

    case TEstado.ST_NORMAL:
    case TEstado.ST_MUSICA_BLOQUEADA:
        PararMusicasFisicasSonandoActualmente();
        // After stopping, the physical ids are set to IDL_NINGUNA_MUSICA until Activar resets them
        // to 0.
        m_MusicaAct.uIdFis=IDL_NINGUNA_MUSICA;
        m_MusicaRes.uIdFis=IDL_NINGUNA_MUSICA;
        m_Estado=TEstado.ST_DESACTIVADO;
        break;
    }    

    }

    public void Activar()
    {
    if(m_Estado==TEstado.ST_DESACTIVADO)
    {
        m_Estado=TEstado.ST_NORMAL;
        // Clearing the logical ids makes the next Run_Normal see a change and start the selected
        // scenario's track.
        m_MusicaAct.uIdFis=0;
        m_MusicaAct.uIdLog=IDL_NINGUNA_MUSICA;
        m_MusicaRes.uIdFis=0;
        m_MusicaRes.uIdLog=IDL_NINGUNA_MUSICA;
    }
    }

    public void PonerMusica(string pszNombre)
    {
    switch(m_Estado)
    {
    case TEstado.ST_NO_FUNCIONA:
    case TEstado.ST_DESACTIVADO:
        break;

    case TEstado.ST_NORMAL:
        // A plain PonerMusica from the normal state keeps no reserve. bDesbloquearAlRestaurar is
        // left true by BorraVars.
        m_IEMB.BorraVars();
        PlayNuevaMusica(pszNombre);
        m_Estado=TEstado.ST_MUSICA_BLOQUEADA;
        break;

    case TEstado.ST_MUSICA_BLOQUEADA:
        // Replacing music while blocked discards any parked reserve, so ending a pending momentary
        // track no longer restores anything.
        PlayNuevaMusica(pszNombre);
        EliminarMusicaRes();
        m_IEMB.bRestaurarMusicaRes=false;
        m_IEMB.uIdMusicaMomentanea=IDL_NINGUNA_MUSICA;
        break;
    }

    }

    public void DesbloquearMusica()
    {
    switch(m_Estado)
    {
    case TEstado.ST_NORMAL:
    case TEstado.ST_NO_FUNCIONA:
    case TEstado.ST_DESACTIVADO:
        break;
    case TEstado.ST_MUSICA_BLOQUEADA:
        ReanudarMusicaRes();
        m_Estado=TEstado.ST_NORMAL;
        break;
    }

    }

    public uint PonerMusicaMomentanea(string pszNombre,bool bLoop=false)
    {
    uint uId=ID_INVALIDO_MUSICA_MOMENTANEA;

    switch(m_Estado)
    {
    case TEstado.ST_NORMAL:
        m_IEMB.BorraVars();
        // The current track is parked before the new one starts. PonerMusicaActComoRes clears the
        // current slot, so the stop in PlayNuevaMusica cannot stop the parked stream.
        PonerMusicaActComoRes();
        PlayNuevaMusica(pszNombre,bLoop);

        m_IEMB.bRestaurarMusicaRes=true;
        uId=GetNuevoIdMusicaMomentanea();
        m_IEMB.uIdMusicaMomentanea=uId;
        m_Estado=TEstado.ST_MUSICA_BLOQUEADA;
        break;

    case TEstado.ST_MUSICA_BLOQUEADA:
        // When the block came from PonerMusica, that track is parked, and unblocking is turned off
        // so it comes back still blocked. A second momentary track over a pending one keeps the
        // existing reserve and just replaces the current track.
        if(!m_IEMB.bRestaurarMusicaRes)
        {
            m_IEMB.bRestaurarMusicaRes=true;
            m_IEMB.bDesbloquearAlRestaurar=false;
            PonerMusicaActComoRes();
        }
        PlayNuevaMusica(pszNombre,bLoop);
        // Each call gets a fresh id, so an older caller's QuitarMusicaMomentanea no longer
        // matches.
        uId=GetNuevoIdMusicaMomentanea();
        m_IEMB.uIdMusicaMomentanea=uId;
        break;

    case TEstado.ST_NO_FUNCIONA:
    case TEstado.ST_DESACTIVADO:
        break;
    }
    
    return uId;
    }
    public void QuitarMusicaMomentanea(uint uId)
    {
        switch(m_Estado)
        {
            case TEstado.ST_MUSICA_BLOQUEADA:
            // An id that is stale or invalid is ignored, so only the latest momentary track can be
            // removed.
            if(m_IEMB.uIdMusicaMomentanea==uId && uId!=ID_INVALIDO_MUSICA_MOMENTANEA)
                QuitarMusicaBloqueada();
            break;

        }

    }

    public int Serialise(ISavRW _pRW)
    {
    int iRes=0;

    // Each savType call reads or writes in place, so the order of fields here must stay the same
    // for reading and writing.
    m_bOk=_pRW.savType(m_bOk);

    m_MusicaAct.Serialise(_pRW);
    m_MusicaRes.Serialise(_pRW);

    // The state is stored as a byte.
    m_Estado=(TEstado)_pRW.savType((byte)m_Estado);

    m_uContIdMusicasMomentaneas=_pRW.savType(m_uContIdMusicasMomentaneas);

    m_IEMB.Serialise(_pRW);

    return iRes;
    }

    void LiberaVars()
    {
        m_paMusicas=null;
        m_pauMusicasEnEscenarios=null;
    }

    void BorraVars()
    {
        m_MusicaAct.BorraVars();
        m_MusicaRes.BorraVars();

        m_pauMusicasEnEscenarios=null;
        m_paMusicas=null;
        m_uCantMusicas=0;

        m_Estado=TEstado.ST_NO_FUNCIONA;
        
        m_uContIdMusicasMomentaneas=0;

        m_IEMB.BorraVars();
    }

//busco num musica por nombre en las tablas, y si no existe devuelve IDL_MUSICA_INVALIDO
    uint GetIndMusica(string pszNombre)
    {
    uint uInd=IDL_MUSICA_INVALIDO;
    // The comparison ignores case, and the first match wins.
    for(uint u=0;u<m_uCantMusicas && uInd==IDL_MUSICA_INVALIDO;u++)
    {
        if(Base.EqualStringNoCase(pszNombre,m_paMusicas[u].szNombre))
            uInd=u;
    }
    
    return uInd;
    }

    //devuelve null si no encuentra
    string GetFileMusica(uint uInd)
    {
    string pszFile=null;
    // Returns null for the invalid marker and for any index past the table.
    if(uInd!=IDL_MUSICA_INVALIDO)
        if(uInd<m_uCantMusicas)
            pszFile=m_paMusicas[uInd].szFile;
    return pszFile;
    }

//Busca musica del nivel actual, si no es la que esta sonando ahora, la cambia.
    void Run_Normal()
    {
    // A result of uint.MaxValue is skipped, so the music does not change.
    uint uIdSel=(uint)Globals.g_pJuego.GetGestorVentanasVisor().GetEscenarioSeleccionado();
    if(uIdSel!=uint.MaxValue)
    {
        uint uIdMusEscen=m_pauMusicasEnEscenarios[uIdSel];

        // A scenario whose track is invalid stores uint.MaxValue. After a failed play, the current
        // logical id is also uint.MaxValue, so the two compare equal and no retry happens.
        if(uIdMusEscen!=m_MusicaAct.uIdLog)//cambio de escenario con su propia musica
            PlayNuevaMusica(uIdMusEscen);
    }
    }
//Si la musica momentanea ha acabado (no era en bucle),
// que restaure la q habia antes.
    void Run_MusicaBloqueada()
    {
    // A non-looped track with no physical stream, for example because the music option was off,
    // counts as finished on the next Run.
    if(!m_MusicaAct.bLoop && !EstaSonandoFisicamenteMusica_LL(m_MusicaAct))
    {
        QuitarMusicaBloqueada();
    }

    }
    void PararMusicasFisicasSonandoActualmente()
    {
        StopMusica_LL(m_MusicaAct);
        StopMusica_LL(m_MusicaRes);
    }

    void PlayNuevaMusica(uint uMusica,bool bLoop=true)
    {
        StopMusica_LL(m_MusicaAct);

        m_MusicaAct.bLoop=bLoop;

        m_MusicaAct.uIdLog=uMusica;

        // The logical id and loop flag are set even when music is off, so PlayDeMusicasLogicas can
        // start the track later.
        if(Globals.g_pPreferencias.GetMusicaOnOff())
        {
            PlayMusica_LL(m_MusicaAct);
        }
    }
    void PlayNuevaMusica(string pszNombre,bool bLoop=true)
    {
    uint i=GetIndMusica(pszNombre);
    PlayNuevaMusica(i,bLoop);
    }

    void PlayDeMusicasLogicas()
    {
    // The reserve is started and paused at once, so it stays ready for ReanudarMusicaRes.
    if((m_MusicaAct.uIdLog!=IDL_NINGUNA_MUSICA) && (m_MusicaAct.uIdFis==0))
        PlayMusica_LL(m_MusicaAct);
    if((m_MusicaRes.uIdLog!=IDL_NINGUNA_MUSICA) && (m_MusicaRes.uIdFis==0))
    {
        PlayMusica_LL(m_MusicaRes);
        PausarMusica_LL(m_MusicaRes);
    }	
    }

    uint GetNuevoIdMusicaMomentanea()
    {
    // Pre-increment after BorraVars zeroes the counter, so the first id is 1.
    ++m_uContIdMusicasMomentaneas;
    uint uMomento=m_uContIdMusicasMomentaneas;
    return uMomento;
    }
    
    void EliminarMusicaRes()
    {
        StopMusica_LL(m_MusicaRes);
        m_MusicaRes.BorraVars();
    }
    
    void PonerMusicaActComoRes()
    {
    m_MusicaRes.CopyFrom(m_MusicaAct);
    // Clearing the current slot sets its physical id to 0, so later stops act only on the new
    // track.
    m_MusicaAct.BorraVars();
    PausarMusica_LL(m_MusicaRes);
    }
    void ReanudarMusicaRes()
    {
        // With no reserve, the current track keeps playing.
        if(m_MusicaRes.uIdLog!=IDL_NINGUNA_MUSICA)
        {
            StopMusica_LL(m_MusicaAct);

            m_MusicaAct.CopyFrom(m_MusicaRes);
            m_MusicaRes.BorraVars();

            DespausarMusica_LL(m_MusicaAct);
        }
    }

//a restablecer la activa y tal
    void QuitarMusicaBloqueada()
    {
        // When unblocking is set, DesbloquearMusica calls ReanudarMusicaRes again. The reserve is
        // already cleared, so that second call does nothing.
        ReanudarMusicaRes();

        m_IEMB.bRestaurarMusicaRes=false;
        if(m_IEMB.bDesbloquearAlRestaurar)
            DesbloquearMusica();
        m_IEMB.bDesbloquearAlRestaurar=false;
        m_IEMB.bRestaurarMusicaRes=false;
    }

    void PlayMusica_LL(TInfoMusicaDin pMusica)
    {
    CGestorSonidosFisicos pSonidos=Globals.g_pMundo.GetpSonidosFisicos();

    uint uIdLog=pMusica.uIdLog;
    uint uIdFis=0;

    string pszFile=GetFileMusica(uIdLog);

    if(pszFile!=null)
    {
        if(pMusica.bLoop)
        {
            // Both calls start the stream at full volume, 1.0.
            uIdFis=pSonidos.PlayStreamLoop(pszFile,OriginalGame.VolumeType.Music,1.0f);
        }
        else
        {
            uIdFis=pSonidos.PlayStream(pszFile,OriginalGame.VolumeType.Music,1.0f);
        }
    }
    
    // A missing file or a zero stream id marks the track invalid and sets ST_NO_FUNCIONA, which
    // turns every later public call into a no-op.
    if(pszFile==null || uIdFis==0)
    {
        uIdLog=IDL_MUSICA_INVALIDO;
        m_Estado=TEstado.ST_NO_FUNCIONA;
    }

    pMusica.uIdLog=uIdLog;
    pMusica.uIdFis=uIdFis;
    }

    void StopMusica_LL(TInfoMusicaDin pMusica)
    {
    // A zero id means nothing to stop. Resetting the id to 0 afterwards makes repeated stops
    // harmless.
    if(pMusica.uIdFis!=0)
    {
        CGestorSonidosFisicos pSonidos=Globals.g_pMundo.GetpSonidosFisicos();

        if(pMusica.bLoop)
        {
            pSonidos.StopStream(pMusica.uIdFis);
        }
        else
        {
            pSonidos.StopStreamNoBuclado(pMusica.uIdFis);
        }
        pMusica.uIdFis=0;
    }
    }

    void SetVolumenMusica_LL(TInfoMusicaDin Musica,float fVol)
    {
    if(Musica.uIdFis!=0)
    {
        CGestorSonidosFisicos pSonidos=Globals.g_pMundo.GetpSonidosFisicos();

        // Only looped streams get volume, pause and resume calls here and in the two methods
        // below.
        if(Musica.bLoop)
        {
            pSonidos.SetVolStream(Musica.uIdFis,fVol);
        }
    }
    }

    bool EstaSonandoFisicamenteMusica_LL(TInfoMusicaDin Musica)
    {
    bool bSonando=false;

    if(Musica.uIdFis!=0)
    {
        CGestorSonidosFisicos pSonidos=Globals.g_pMundo.GetpSonidosFisicos();

        if(Musica.bLoop)
        {
            bSonando=pSonidos.SonandoStream(Musica.uIdFis);
        }
        else
        {
            bSonando=pSonidos.SonandoStreamNoBuclado(Musica.uIdFis);
        }
    }

    return bSonando;
    }

    void PausarMusica_LL(TInfoMusicaDin Musica)
    {
    if(Musica.uIdFis!=0)
    {
        CGestorSonidosFisicos pSonidos=Globals.g_pMundo.GetpSonidosFisicos();

        if(Musica.bLoop)
        {
            pSonidos.PauseStream(Musica.uIdFis);
        }
    }
    }

    void DespausarMusica_LL(TInfoMusicaDin Musica)
    {
    if(Musica.uIdFis!=0)
    {
        CGestorSonidosFisicos pSonidos=Globals.g_pMundo.GetpSonidosFisicos();

        if(Musica.bLoop)
        {
            pSonidos.UnpauseStream(Musica.uIdFis);
        }
    }
    }

    /// <summary>
    /// Holds one row of the track table: the logical name used for lookup and the file passed to
    /// the sound manager.
    /// </summary>
    private class TInfoMusica
    {
        public string szNombre=null;
        public string szFile=null;
    }

    private class TInfoMusicaSt
    {
        public readonly string pszNombreLog;
        public readonly string pszNombreWav;

        public TInfoMusicaSt(string aLog,string aWav)
        {
            pszNombreLog=aLog;
            pszNombreWav=aWav;
        }
    }

    /// <summary>
    /// The values are saved as a byte, so their order must match saved games.
    /// </summary>
    private enum TEstado
    {
        ST_NO_FUNCIONA,
        ST_NORMAL,	
        ST_DESACTIVADO,	
        ST_MUSICA_BLOQUEADA	
    };
    
    /// <summary>
    /// uIdLog is a table index or IDL_NINGUNA_MUSICA. uIdFis is the sound manager's stream id,
    /// where 0 means no stream.
    /// </summary>
    private class TInfoMusicaDin
    {
        public uint uIdLog;
        public uint uIdFis;
        public bool bLoop;

        public int Serialise(ISavRW _pRW)
        {
        int iRes=0;

        uIdLog=_pRW.savType(uIdLog);
        uIdFis=_pRW.savType(uIdFis);
        bLoop=_pRW.savType(bLoop);

        // On load, ids of non-looped streams are dropped, so a restored momentary track counts as
        // finished on the next Run.
        if(_pRW.IsReading() && !bLoop)
            uIdFis=0;

        return iRes;
        }

        public void CopyFrom(TInfoMusicaDin aSrc)
        {
            uIdLog=aSrc.uIdLog;
            uIdFis=aSrc.uIdFis;
            bLoop=aSrc.bLoop;
        }
        public void BorraVars()
        {
            uIdLog=IDL_NINGUNA_MUSICA;
            uIdFis=0;
            // Cleared slots default to looping, so a cleared slot counts as still playing in
            // Run_MusicaBloqueada.
            bLoop=true;
        }
        public void Reset()
        {
            BorraVars();
        }
    };
    
    /// <summary>
    /// Holds the extra state kept only while the music is blocked: whether a reserve is waiting,
    /// whether restoring it also unblocks, and the current momentary id.
    /// </summary>
    private class TInfoEstado_MUSICA_BLOQUEADA
    {
        public bool bRestaurarMusicaRes;
        public bool bDesbloquearAlRestaurar;
        public uint uIdMusicaMomentanea;
        public int Serialise(ISavRW _pRW)
        {
            bRestaurarMusicaRes=_pRW.savType(bRestaurarMusicaRes);
            bDesbloquearAlRestaurar=_pRW.savType(bDesbloquearAlRestaurar);
            uIdMusicaMomentanea=_pRW.savType(uIdMusicaMomentanea);

            return 0;
        }
        public void BorraVars()
        {
            bRestaurarMusicaRes=false;
            // The default is to return to the normal state once the parked track resumes.
            bDesbloquearAlRestaurar=true;
            uIdMusicaMomentanea=ID_INVALIDO_MUSICA_MOMENTANEA;
        }
    }

    bool m_bOk;
    
    private TInfoMusicaDin m_MusicaAct=new TInfoMusicaDin();
    private TInfoMusicaDin m_MusicaRes=new TInfoMusicaDin();

    /// <summary>
    /// Counts up for each momentary track and is saved so that ids stay unique across a load.
    /// </summary>
    uint m_uContIdMusicasMomentaneas;

    /// <summary>
    /// Maps a scenario index to a track index, and is filled only when Init succeeds.
    /// </summary>
    uint[] m_pauMusicasEnEscenarios;

    /// <summary>
    /// Built-in entries come first, followed by the MSB entries; m_uCantMusicas holds the length.
    /// </summary>
    TInfoMusica[] m_paMusicas;
    uint m_uCantMusicas;
	    
    TEstado m_Estado;

    TInfoEstado_MUSICA_BLOQUEADA m_IEMB=new TInfoEstado_MUSICA_BLOQUEADA();
}
