/// <summary>
/// Keeps each mouse button's pressed state as a flag numbered by its TBotonCodeMouse value.
/// GetDatosALoBestia and SetDesdeRollingDemo move the whole set as one uint, so a state can be
/// recorded and later restored.
/// </summary>
public class CStatusMouseBotones
{
    bool m_bOk;
    CFlags m_fPulsados = new CFlags();

    public CStatusMouseBotones() => m_bOk = false;

    public int Init()
    {
        int iHr = 0;

        End();

        BorraVars();

        // Init clears all buttons before marking the object ready.
        m_bOk = true;

        return iHr;
    }

    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk() => m_bOk;

    public bool GetBotonStatus(TBotonCodeMouse Boton) => m_fPulsados.IsSetFlagNum((int)Boton);

    public void SetBotonStatus(TBotonCodeMouse Boton, bool bPulsado) => m_fPulsados.ActualizarFlagNum((int)Boton, bPulsado);

    public void Copia(CStatusMouseBotones pOri) => m_fPulsados.CopyFrom(pOri.m_fPulsados);

    public uint GetDatosALoBestia() => m_fPulsados.GetVal();

    public void SetDesdeRollingDemo(uint uDatos) => m_fPulsados.Establecer(uDatos);

    // Privadas:
    void BorraVars() => m_fPulsados.ClearAll();

    void LiberaVars() { }
}
