/// <summary>
/// Base animation filter that every specific filter derives from. It has an Init/End lifecycle
/// tracked by m_bOk, and a long list of virtual modifier setters that do nothing here, plus
/// GetFiltro returning null. A subclass overrides only the modifiers its model supports, so calling
/// an unsupported one on another filter is silently ignored. sav_registro handles polymorphic
/// saving: it writes the registered type name before the object's own state, and on load recreates
/// the right subclass from that name before reading its state.
/// </summary>
public class CFiltroAnimador
{
    /// <summary>
    /// Saved and restored by Serialise, so subclasses can test IsOk after base.Serialise to decide
    /// whether their own fields follow in the stream.
    /// </summary>
    private bool m_bOk;

    public CFiltroAnimador()
    {
        m_bOk = false;
    }
    /// <summary>
    /// Always ends with m_bOk true here. Subclasses call it through base.Init and then check IsOk
    /// to decide their own result.
    /// </summary>
    public virtual int Init(CInfoAnim pInfoAnim)
    {
        int hr = Base.RET_OK;

        End();

        BorraVars();

        if (hr == Base.RET_OK)
        {
            m_bOk = true;
            return hr;
        }

        LiberaVars();
        return hr;
    }

    /// <summary>
    /// Releases only when initialised, so calling End twice or before Init does nothing.
    /// </summary>
    public virtual void End()
    {
        if (m_bOk)
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    /// <summary>
    /// Filters without a rotational filter return null, so callers must handle null.
    /// </summary>
    public virtual CFiltroInfoRotacional GetFiltro()
    { return null; }

    /// <summary>
    /// Default for this and every other setter below is to do nothing; each subclass overrides only
    /// the ones its model uses.
    /// </summary>
    public virtual void SetGiraSuspension(TAngulo angLongitudinal,
         TAngulo angTransversal)
    { }
    public virtual void SetElevaSuspension(float fValorElevacion)
    { }

    public virtual void SetInhibeAngulaCabeza(bool bInhibeAngulaCabeza) { }
    public virtual void SetAngulaCabezaHaciaPunto(bool bQuiere, TVector3 pvecTarget) { }
    public virtual void SetAngulaCabeza(bool bQuiere, TAngulo Ang) { }

    public virtual void SetInclinacionHumano(float fAngle) { }

    public virtual void SetEncorvamientoHumano(float fPiernas, float fBrazos) { }
    public virtual void SetInclinacionFoco(float fAngle) { }

    public virtual void SetInclinacionAnimal(float fAngle) { }

    public virtual void SetTorsionTiburon(float fCabeza, float fDorsal, float fAntecola, float fCola) { }
    public virtual void SetTorsionMorsa(float fPecho, float fCuello, float fCola1, float fCola2,
        float fCola3, float fCola4)
    { }
    public virtual void SetTorsionCocodrilo(float fPecho, float fCuello, float fCola1, float fCola2,
        float fCola3, float fCola4)
    { }

    public virtual void SetInclinacionTiburon(float fCabeza, float fDorsal, float fAntecola, float fCola) { }
    public virtual void SetInclinacionMorsa(float fPecho, float fCuello, float fCola1, float fCola2,
        float fCola3, float fCola4)
    { }
    public virtual void SetInclinacionCocodrilo(float fPecho, float fCuello, float fCola1, float fCola2,
        float fCola3, float fCola4)
    { }

    public virtual void SetInclinacionHumanoEnVehiculo(float fAlfa, float fBeta) { }

    public virtual void SetInclinacionMultipleHumano(float fInclinacionPiernas, float fInclinacionTronco) { }

    public virtual void SetEjeGiroEnZHumano(TVector3 pPosRefGiroEnZ)
    { }
    public virtual void SetAnguloEjeGiroEnZHumano(TAngulo Ang)
    { }
    public virtual void QuitaEjeGiroEnZHumano()
    { }

    public virtual void FijaPosicionDisparo(TVector3 pDestPos) { }
    public virtual void QuitaFijarPosicionDisparo() { }

    public virtual void SetEjeGiroEnZ(TVector3 pPosRefGiroEnZ)
    { }
    public virtual void SetAnguloEjeGiroEnZ(TAngulo Ang)
    { }
    public virtual void QuitaEjeGiroEnZ()
    { }

    // RUEDAS DEL COCH
    public virtual void SetGiraRuedasLateral(TAngulo Ang) { }

    public virtual void SetGiraRuedasTraserasLateral(TAngulo Ang) { }

    public virtual void SetGiraRuedasAvance(TAngulo Ang) { }

    public virtual void SetGiraRuedasAvance(TAngulo AngFR, TAngulo AngFL, TAngulo AngRR, TAngulo AngRL) { }

    public virtual void SetElevaRuedas(bool bElevaRuedaFR, bool bElevaRuedaFL,
        bool bElevaRuedaRR, bool bElevaRuedaRL,
        float fDeltaRuedaFR, float fDeltaRuedaFL,
        float fDeltaRuedaRR, float fDeltaRuedaRL)
    { }


    // ROBOT GALT TRACTOR
    public virtual void SetAvanceCadenaL(float fAvance) { }

    public virtual void SetAvanceCadenaR(float fAvance) { }

    public virtual void SetInclinacionCanon(float fAngle) { }

    public virtual void SetGiroTorreta(float fAngle) { }

    public virtual void SetRetrocesoTubo(float fAngle) { }

    public virtual void SetAperturaTapa(float fAngle) { }

    public virtual void SetAperturaTapa_Torreta(float fAngle) { }
    public virtual void SetAperturaTapa_Trasera(float fAngle) { }

    public virtual void SetSuspensionRuedaL(uint nRueda, float fAltura) { }
    public virtual void SetSuspensionRuedaR(uint nRueda, float fAltura) { }
    public virtual void SetSuspensionRueda(uint nRueda, float fAltura) { }

    public virtual void SetGiroArbitrario(float fX, float fY, float fZ) { }

    public virtual void SetMatCadenaL(uint uMatCadenaIz) { }
    public virtual void SetMatCadenaR(uint uMatCadenaDer) { }

    public virtual void SetAperturaPuertasAscensor(float fOffsetApertura) { }

    public virtual void EnganchaModeloObjeto3D(CModelo_Objetos3d pModelo3D) { }
    public virtual void DesenganchaModeloObjeto3D() { }

    public virtual bool EnganchadoModeloObjeto3D() { return false; }

    /////////////////////////////////////////////////////////////////

    public virtual int Serialise(ISavRW _pRW)
    {
        // A load first resets the fields, so nothing from before the load survives into the
        // restored state.
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        m_bOk = _pRW.savType(m_bOk);

        return Base.RET_OK;
    }

    /////////////////////////////////////////////////////////////////

    private void BorraVars()
    {

    }

    private void LiberaVars()
    {

    }

    /////////////////////////////////////////////////////////////////
    public static string RegistroName(CFiltroAnimador pObj)
    {
        return RegistroFiltrosAnimador.GetTipoFiltroAnimador(pObj);
    }

    public static CFiltroAnimador RegistroCreate(string pszNombre)
    {
        return RegistroFiltrosAnimador.CreaFiltroAnimador(pszNombre);
    }

    /////////////////////////////////////////////////////////////////

    public static CFiltroAnimador sav_registro(ISavRW _pRW, CFiltroAnimador aThis)
    {
        // When writing, the value sent is the type name or ""; when reading, the return value is
        // the name found in the save.
        string entityTypeStr = _pRW.savStandardSerialise(aThis != null ? RegistroName(aThis) : "");

        if (_pRW.IsReading())
        {
            // A non-empty name goes through the registry to create the matching subclass, so saved
            // names must still be registered at load time.
            aThis = entityTypeStr.Length > 0 ? RegistroCreate(entityTypeStr) : null;
        }

        if (aThis != null)
        {
            // The virtual call reaches the concrete subclass's Serialise, which reads exactly what
            // that subclass wrote.
            aThis.Serialise(_pRW);
        }

        return aThis;
    }

}
