public partial class CGestorOrdenesUsuario {
    // Constantes
    private const uint INT_ERRONEO_A = 0xFFFFFFFF;
    private const uint INT_ERRONEO_B = 0xFFFFECAD;

    // Vars
    private bool m_bOk;
    // Ordenes para enviar
    private CLinkedListPtr<CBinaryDataBuffer> m_ListaOrdenesAEnviar = new CLinkedListPtr<CBinaryDataBuffer>();
    private CLinkedListPtrIterator<CBinaryDataBuffer> m_CBinaryDataBuffer_Iter = new CLinkedListPtrIterator<CBinaryDataBuffer>();
    // Pendiente de enviar al server, para que el HUD nos pueda pegar una info
    private uint m_uTamBytesOrdenesPendientesEnviar;

    ///////////
    // RES
    private static TDescOrden[] m_aDescOrdenes;

    // Ctor
    public CGestorOrdenesUsuario() {
        m_bOk = false;
    }

    // Inicializar
    public int Init() {
        // End
        End();
        // Inicializar vars
        BorraVars();

        // Asegurar la tabla de Ordenes esta correcta
        int iRes = AsegurarTablaOrdenesUsuarioEstaCorrecta();
        // On a bad table m_bOk stays false, so IsOk reports the manager as not started.
        if (iRes != 0)
            return iRes;

        // Ok!
        m_bOk = true;

        // OK!
        return 0;
    }

    // Finalizar
    public void End() {
        // Si no esta mal iniciada, matarlo
        if (IsOk()) {
            LiberaVars();
            // End does nothing on a manager that never started, so calling it twice is harmless.
            m_bOk = false;
        }
    }

    // Esta iniciado
    public bool IsOk() {
        return m_bOk;
    }

    // Mandar una orden
    public void SendOrdenUsuario(CBicho pBicho, TOrdenUsuario pOrden) {
        // Comprobadores
        ComprobadorOrdenes(pBicho, pOrden);

        // Info debug
        GenerarInfoDebugRollingSiDebo(pBicho, pOrden);

        // Mensajes
        MandarElMensajeDeLaOrdenAlBicho(pBicho, pOrden);
    }

    // Obtener lit verbo
    public static string GetLitVerboOrdenUsuario(TOrdenUsuario.Verbo.Val Verbo) {
        // The verbo value is used directly as the table index, which holds only because Init
        // checks that entry i has verbo i.
        return m_aDescOrdenes[(int)Verbo].pszLit;
    }

    // Dibujar trazas, para pruebas
    public void DrawTrazas(CRenderContext prc, TVectorI2 vIncPos) {
    }

    // Get
    public uint GetTamBytesOrdenesPendientesEnviar() {
        return m_uTamBytesOrdenesPendientesEnviar;
    }

    // Cantidad de ordenes pendientes de enviar
    public uint GetCantOrdenesUsuarioPendientesEnviar() {
        return m_ListaOrdenesAEnviar.Cuenta();
    }

    // Mueve aqui las ordenes de usuario pendientes de enviar
    public void MueveAquiLasOrdenesPendientes(CBinaryDataBuffer pBDB) {
        // Orders are copied into pBDB in list order, so the receiver sees them in the order they
        // were queued.
        m_CBinaryDataBuffer_Iter.Set(m_ListaOrdenesAEnviar, true);
        while (!m_CBinaryDataBuffer_Iter.IsAtEnd) {
            CBinaryDataBuffer pDataBuffer = (CBinaryDataBuffer)m_CBinaryDataBuffer_Iter;

            // Meter en el buffer de destino
            pBDB.AddDatoGenerico(pDataBuffer.GetBuffer(), pDataBuffer.GetCantBytesUsados());

            // Previene Matar (liberar) la direccion alq apunta el puntero
            pDataBuffer = null;

            // Se va de la lista y se LIBERA su puntero a memoria
            m_CBinaryDataBuffer_Iter.BorraAct();
        }
        // After the loop the list is empty, so the byte count is reset to match; both pending
        // counters read zero until new orders are queued.
        m_CBinaryDataBuffer_Iter.End();
        // Puesto a 0 el tamaño en bytes por enviar
        m_uTamBytesOrdenesPendientesEnviar = 0;
    }

    /////////////////////
    // FASE BORRA/LIBERA VARS
    // Borrar variables miembro
    void BorraVars() {
        // Inicializar miembros
        m_uTamBytesOrdenesPendientesEnviar = 0;
    }

    // Liberar variables miembro
    void LiberaVars() {

    }

    /////////////
    // Asegurar la tabla de ordenes esta correcta
    int AsegurarTablaOrdenesUsuarioEstaCorrecta() {
        int iRes = 0;
        // Only the first 358 entries are checked, so the table must have at least that many or
        // indexing throws. Every entry is visited even after a mismatch, and the result is 1 if
        // any entry is out of place.
        for (uint i = 0; i < 358u; i++) {
            // Asegurar orden en la tabla
            if ((uint)m_aDescOrdenes[i].Verbo != i) {
                // Fallo
                iRes = 1;
            }
        }

        // OK
        return iRes;
    }

    // Obtener el tamaño MAXIMO EN BDB, de un campo de la union de una orden
    uint GetMaxTamEnBDBDeCampoUnion() {
        return 100;
    }

    /////////
    void ComprobadorOrdenes(CBicho pBicho, TOrdenUsuario pOrden) {
    }

    // Manda el mensaje de orden
    void MandarElMensajeDeLaOrdenAlBicho(CBicho pBicho, TOrdenUsuario pOrden) {
        // Mandar mensaje
        pBicho.RecibeMensaje(TMensaje.MSG_ORDEN_USUARIO, pOrden);
    }

    // Anyadir hist debug
    void AddHistDebugOrdenUsuario(CBicho pBicho, TOrdenUsuario pOrden) {
    }

    // Generar info debug
    void GenerarInfoDebug(ref string pszBuf, uint uTam, CBicho pBicho, TOrdenUsuario pOrden) {
    }

    // Si debo grabar en el LOG DE INFO DEBUG lo ojo
    void GenerarInfoDebugRollingSiDebo(CBicho pBicho, TOrdenUsuario pOrden) {
    }

    ///////////////////
    // UTILS
    string GetTokenBicho(CBicho pBicho) {
        if (pBicho != null)
            return pBicho.GetToken();

        // A null character gives the text NULL instead of throwing, so debug output can still be
        // built.
        return "NULL";
    }
}
