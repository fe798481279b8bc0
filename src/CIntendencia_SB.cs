/// <summary>
/// Local logic for one mission. When event 'SUAC' arrives, it starts the submarine departure
/// sequence. When a bicho in the list named MARINEROS is destroyed, it sets the flag
/// FL_CHUSMA_MUERTOS. The list id is looked up by name in AntesPrimerRun and again in
/// PostCargaBichos. The id is not saved, so after a read it stays invalid until PostCargaBichos
/// looks it up again.
/// </summary>
public class CIntendencia_SB : CIntendenciaLocal {
    private const string TOKEN_AMETRALLADORA_SUBMARINO_PROA = "AMETRALLADORA_SUB_PROA";

    private const string TOKEN_AMETRALLADORA_SUBMARINO_POPA = "AMETRALLADORA_SUB_POPA";

    private const string MSGBRI_SUBMARINO_ZARPANDO = "SUBMARINO_ZARPANDO";

    private const string FICHERO_SONIDO_CHUMI = "Chumi_SB.wav";

    private const string LISTA_MARINEROS = "MARINEROS";

    private const string FLAG_MARINEROS_MUERTOS = "FL_CHUSMA_MUERTOS";

    private uint m_uIdListaMarineros;

    /// <summary>
    /// result is never changed, so Init() always runs. BorraVars leaves the list id invalid until
    /// AntesPrimerRun or PostCargaBichos fills it in.
    /// </summary>
    public override int Init(CMsb pMsb) {
        int result = 0;
        End();
        BorraVars();
        if (result == 0) {
            Init();
        }
        return result;
    }

    /// <summary>
    /// Releases local variables but does not clear m_bOk.
    /// </summary>
    public override void End() {
        if (IsOk()) {
            LiberaVars();
        }
    }

    public override uint GetId() {
        return 9u;
    }

    public override void RecibeEvento(uint Ev) {
        if (Ev == Base.STR2FLI('S', 'U', 'A', 'C')) {
            IniciarZarpadoSubmarino();
        }
    }

    public override void NotificaBichoDestruido(CBicho pBicho) {
        // GetLista returns null for the invalid id, so no flag is set before the lookup has run.
        CListaBichos lista = Globals.g_pMundo.GetIntendencia().GetListasBichos().GetLista(m_uIdListaMarineros);
        if (lista != null && lista.EstaElBicho(pBicho)) {
            // The flag is set by the first destroyed sailor and set again by every later one.
            Globals.g_pMundo.GetIntendencia().GetFlags().SetTrueFalse(FLAG_MARINEROS_MUERTOS, b: true);
        }
    }

    public override void AntesPrimerRun() {
        m_uIdListaMarineros = Globals.g_pMundo.GetIntendencia().GetListasBichos().GetIdLista("MARINEROS");
    }

    public override void PostCargaBichos() {
        m_uIdListaMarineros = Globals.g_pMundo.GetIntendencia().GetListasBichos().GetIdLista("MARINEROS");
    }

    /// <summary>
    /// Only the base data is written. The list id is reset on read rather than stored.
    /// </summary>
    public override int Serialise(ISavRW _pRW) {
        if (_pRW.IsReading()) {
            BorraVars();
        }
        base.Serialise(_pRW);
        return 0;
    }

    private void BorraVars() {
        // This is the same value as CListasBichos.ID_INVALIDO (uint.MaxValue), which ExisteLista
        // rejects.
        m_uIdListaMarineros = 4294967295u;
    }

    private void LiberaVars() {
    }

    /// <summary>
    /// The steps run in this order: apply the block changes for scenario SBC00, hide the two bichos
    /// with the machine-gun tokens if they exist, enable map destruction for VOL_SUB, start the
    /// looping sound, raise 'ABSU', then show the departure message.
    /// </summary>
    private void IniciarZarpadoSubmarino() {
        int escenarioBase = Globals.g_pMundo.GetGestorEscenarios().GetEscenario("SBC00");
        Globals.g_pMundo.GetGestorEscenarios().RealizaCambiosBloquesYUV(escenarioBase, 0u);
        CBicho cBicho = Globals.g_pMundo.GetBichoPorToken("AMETRALLADORA_SUB_PROA");
        // A missing token is skipped rather than stopping the rest of the sequence.
        if (cBicho != null) {
            cBicho.SetPintable(bPintable: false);
        }
        cBicho = Globals.g_pMundo.GetBichoPorToken("AMETRALLADORA_SUB_POPA");
        if (cBicho != null) {
            cBicho.SetPintable(bPintable: false);
        }
        Globals.g_pMundo.ActivaDestruccionMapa(escenarioBase, "VOL_SUB", bActiva: true);
        Globals.g_pMundo.GetpSonidosFisicos().PlayStreamLoop("Chumi_SB.wav", OriginalGame.VolumeType.Sfx);
        Globals.g_pMundo.GetIntendencia().LanzarEvento(Base.STR2FLI('A', 'B', 'S', 'U'));
        Globals.g_pGestorAplicacion.NotificaMensajeTexto("SUBMARINO_ZARPANDO");
    }
}
