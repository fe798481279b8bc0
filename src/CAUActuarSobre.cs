/*
 * Makes a character act on a target object. If the target is already within the character's
 * handling area, the character turns to face it; otherwise it walks there first and then turns.
 * When the turn completes, the target receives message 46 and the action deactivates. The action
 * also keeps a list of actable objects: Init reads their names from the TOKENSACTUASOBRE key,
 * PostInit resolves them to world objects, and RellenaInfoAliado merges them into ally info.
 * PostInit must therefore follow Init.
 */
using UnityEngine;

public class CAUActuarSobre : CAcUsuario
{
    // Fields
    private const string ID_MSB_TOKEN_LISTA_ACTIVABLES = "TOKENSACTUASOBRE";
    private CAUActuarSobre.TEstado m_uEstado;
    private CBicho m_pBichoActuable;
    /// <summary>
    /// A shared iterator field, reset with Set on each walk of the list and released with End.
    /// </summary>
    private CLinkedListPtrIterator<CBicho> Iterator_Bicho = new CLinkedListPtrIterator<CBicho>();
    /// <summary>
    /// Holds the configured names only from Init until PostInit resolves and drains them.
    /// </summary>
    private CAUActuarSobre.TInicializacion tIni = new CAUActuarSobre.TInicializacion();
    private CLinkedListPtr<CBicho> m_ListaBichosActuables = new CLinkedListPtr<CBicho>();

    // Methods
    public CAUActuarSobre()
    {
        this.BorraVars();
    }
    public override void End()
    {
        if (this.IsOk())
        {
            LiberaVars();
            base.End();
            // The fields are cleared after base.End, so the instance is left inactive.
            BorraVars();
        }
    }
    public override int Init(CMsb pMsb)
    {
        this.BorraVars();
        int result = base.Init(pMsb);
        if (result == 0)
        {
            // The name list is read only when base initialisation returns 0.
            this.InicializarListaTokensActuables(pMsb);
        }
        return result;
    }
    public override int Attach(CBicho pBicho, CComporUsuario pComporUsuario)
    {
        return base.Attach(pBicho, pComporUsuario);
    }
    public override void Run()
    {
        // The state step runs before base.Run. E_INACTIVA matches no case and does nothing.
        switch (this.m_uEstado)
        {
            case CAUActuarSobre.TEstado.E_GOTO_ACTUABLE:
                {
                    this.RunGotoActuable();
                    break;
                }
            case CAUActuarSobre.TEstado.E_ORIENTA:
                {
                    this.RunOrienta();
                    break;
                }
        }
        base.Run();
    }
    public override bool RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // Returns false in every case. Only V_ACTUAR_SOBRE triggers processing.
        bool result = false;
        if (pOrdenUsuario.m_Verbo == TOrdenUsuario.Verbo.Val.V_ACTUAR_SOBRE)
        {
            this.ProcesaOrdenActuarSobre(pOrdenUsuario);
        }
        return result;
    }
    public override void IniciaActivacionPorOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        RecibeOrdenUsuario(pOrdenUsuario);
    }
    public override void IniciaDesactivacion(TMotivoDesactivacion _tMotivo = TMotivoDesactivacion.FIN_ACCION)
    {
        // The user sequence is removed only for reasons other than a normal end of action. Own
        // initiative is always switched off.
        if (_tMotivo != TMotivoDesactivacion.FIN_ACCION)
        {
            this.m_pComporUsuario.QuitaSecuencia();
        }
        this.m_pComporUsuario.ActivaIniciativaPropia(false);
        this.m_pComporUsuario.Para();
        this.BorraVars();
        this.m_uEstado = CAUActuarSobre.TEstado.E_INACTIVA;
    }
    public override bool CompruebaEstasActiva()
    {
        return this.m_uEstado != CAUActuarSobre.TEstado.E_INACTIVA;
    }
    public override bool CompruebaPuedesSerDesactivada()
    {
        return true;
    }
    public override bool CompruebaPermitesTeletransporte()
    {
        return true;
    }
    public override IdAU.Val GetId()
    {
        return IdAU.Val.ID_AU_ACTUAR_SOBRE;
    }
    public override void PostInit()
    {
        this.RellenarListaActivables();
    }
    public override void RellenaInfoAliado(TInfoAliado pInfoAliado)
    {
        base.RellenaInfoAliado(pInfoAliado);
        // Inserts each actable object that ally info does not already hold, so repeated calls add
        // no duplicates.
        this.Iterator_Bicho.Set(this.m_ListaBichosActuables, true);
        while (!this.Iterator_Bicho.IsAtEnd)
        {
            CBicho cBicho = (CBicho)this.Iterator_Bicho;
            if (!pInfoAliado.ListaBichosActuables.EstaInsertado(cBicho))
            {
                pInfoAliado.ListaBichosActuables.Inserta(cBicho);
            }
            this.Iterator_Bicho++;
        }
        this.Iterator_Bicho.End();
    }
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            this.BorraVars();
        }
        base.Serialise(_pRW);
        if (this.IsOk())
        {
            // The state is saved as a byte. The object pointer and the whole list follow, in the
            // same order when reading and writing.
            this.m_uEstado = (CAUActuarSobre.TEstado)_pRW.savType((byte)this.m_uEstado);
            this.m_pBichoActuable = _pRW.savPtr(this.m_pBichoActuable);
            _pRW.SavSerialisePtrList(this.m_ListaBichosActuables);
        }
        return 0;
    }

    private void InicializarListaTokensActuables(CMsb _pMsb)
    {
        // A missing key leaves the name list empty, and PostInit then adds nothing.
        CMsb cMsb = _pMsb.FindKey("TOKENSACTUASOBRE");
        if (cMsb != null)
        {
            int numTokens = cMsb.GetNumIndexed();
            for (int i = 0; i < numTokens; i++)
            {
                string nombreBicho = cMsb.GetByIndex(i).GetStr();
                CToken token = new CToken();
                token.SetString(nombreBicho);
                // InsPrimero reverses the order: configured names A, B, C are stored as C, B, A.
                this.tIni.m_ListaNombresBichosActuables.InsPrimero(token);
            }
        }
    }
    private void RellenarListaActivables()
    {
        // Drains the name list completely, so a second call finds nothing. Names with no matching
        // world object are dropped.
        while (this.tIni.m_ListaNombresBichosActuables.Cuenta() != 0u)
        {
            CToken tokenNombre = new CToken();
            if (this.tIni.m_ListaNombresBichosActuables.SacaPrimero(ref tokenNombre))
            {
                CBicho bichoPorToken = Globals.g_pMundo.GetBichoPorToken(tokenNombre.GetString(), true);
                if (bichoPorToken != null)
                {
                    // Popping from the front and inserting at the front reverses the order again.
                    // C, B, A becomes A, B, C, matching the configured order.
                    this.m_ListaBichosActuables.InsPrimero(bichoPorToken);
                }
            }
        }
    }
    private void ProcesaOrdenActuarSobre(TOrdenUsuario _pOrdenUsuario)
    {
        bool ordenAceptada = false;
        CBicho pBicho = _pOrdenUsuario.u.pBicho;
        if (pBicho != null)
        {
            bool bCorre = _pOrdenUsuario.m_Modo == TOrdenUsuario.Modo.Val.CORRE;
            CGestorEstadosLogicos.TEstadoLogico tEstadoLogico = this.m_pComporUsuario.GetEstadoLogicoMasAdecuadoParaMoverse();
            this.m_pBichoActuable = pBicho;
            // A target already in the handling area skips walking and goes straight to turning.
            if (this.m_pBicho.EstaEnAreaDeManejo(pBicho))
            {
                this.OrientateHaciaActuable(this.m_pBichoActuable);
                ordenAceptada = true;
            }
            else if (this.m_pComporUsuario.VeteABicho(pBicho, bCorre, tEstadoLogico, TTipoUso.USO_APROXIMAR) == 0)
            {
                if (this.m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_BUCEANDO)
                {
                    this.PonerEfectoAfirmacion(this.m_pBicho, TTiposSonidos.TS_EMPEZAR);
                }
                this.m_pComporUsuario.ActivaIniciativaPropia(true);
                this.m_uEstado = CAUActuarSobre.TEstado.E_GOTO_ACTUABLE;
                ordenAceptada = true;
            }
        }
        if (!ordenAceptada)
        {
            if (this.m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_BUCEANDO)
            {
                this.PonerEfectoNegacion(this.m_pBicho, TTiposSonidos.TS_NEGACION);
            }
            this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
        }
    }
    private void OrientateHaciaActuable(CBicho _pBichoActuable)
    {
        if (_pBichoActuable != null)
        {
            TVector3 vector = default(TVector3);
            // Heading is taken from the target-minus-character vector using x and y. A null target
            // ends the action instead of turning.
            GlobalMembers.SubVector(ref vector, _pBichoActuable.GetPos(), this.m_pBicho.GetPos());
            TAngulo girarAt = default(TAngulo);
            girarAt.SetFromVector(vector.x, vector.y);
            this.m_pComporUsuario.GiraSobreMundo(girarAt);
            this.m_uEstado = CAUActuarSobre.TEstado.E_ORIENTA;
            return;
        }
        this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
    }
    private void NotificaUso(CBicho _pBichoActuable)
    {
        if (_pBichoActuable != null)
        {
            // Sends message 46 to the target, with the acting character as argument.
            _pBichoActuable.RecibeMensaje(46, this.m_pBicho);
        }
    }
    private void RunGotoActuable()
    {
        switch (this.m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                {
                    this.OrientateHaciaActuable(this.m_pBichoActuable);
                    break;
                }
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                {
                    this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                    break;
                }
        }
    }
    private void RunOrienta()
    {
        switch (this.m_pComporUsuario.GetEstadoMovimiento())
        {
            case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
                {
                    // The completion sound is skipped while diving.
                    if (this.m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_BUCEANDO)
                    {
                        this.PlaySonidoESA(this.m_pBicho, TTiposSonidos.TS_ORDEN_CUMPLIDA);
                    }
                    // Notification must come before deactivation, because BorraVars clears
                    // m_pBichoActuable.
                    this.NotificaUso(this.m_pBichoActuable);
                    this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                    break;
                }
            case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
                {
                    this.IniciaDesactivacion(TMotivoDesactivacion.FIN_ACCION);
                    break;
                }
        }
    }
    private void BorraVars()
    {
        this.m_uEstado = CAUActuarSobre.TEstado.E_INACTIVA;
        this.m_pBichoActuable = null;
    }
    private void LiberaVars()
    {
    }

    // Nested Types
    private class TInicializacion
    {
        // Fields
        public CLinkedList<CToken> m_ListaNombresBichosActuables = new CLinkedList<CToken>();
    }

    private enum TEstado
    {
        E_INACTIVA,
        E_GOTO_ACTUABLE,
        E_ORIENTA
    }
}
