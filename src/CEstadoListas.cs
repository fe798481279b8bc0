using UnityEngine;

/// <summary>
/// Bitmask of the unit lists a unit belongs to.
/// </summary>
public class CEstadoListas
{

    public enum FlagsListasBichos: int
    {
        FL_LISTA_CLEAR = 0x000,
        FL_LISTA_SELE = 0x001,
        FL_LISTA_SELP = 0x002,
        FL_LISTA_VISI = 0x004,
        FL_LISTA_CHOC = 0x008,
        FL_LISTA_OCLU = 0x010,
        FL_LISTA_ESQU = 0x020,
        FL_LISTA_EJEC = 0x040,
        FL_LISTA_FLAS = 0x080,
        FL_LISTA_FLAE = 0x100,
        FL_LISTA_TODAS = 0x1FF,
        /// <summary>
        /// Every list except FL_LISTA_EJEC: 0x1FF without bit 0x040.
        /// </summary>
        FL_LISTA_TODAS_MENOS_EJEC = 0x1BF,
    }

    private uint m_usFlagsListas;

    public CEstadoListas()
    {
        m_usFlagsListas = 0;
    }
    public void MeteEnListas(ushort usFlags)
    {
        //Pues eso, metemos en el estado de listas los flags que nos pasan por parámetro 
        m_usFlagsListas |= usFlags;
    }
    /// <summary>
    /// Only the given bits are cleared and the rest are kept.
    /// </summary>
    public void SacaDeListas(ushort usFlags)
    {
        //Sacamos de las listas los flags que nos pasan por parámetro.
        m_usFlagsListas &= ~((uint)usFlags);
    }
    public uint GetFlags()
    {
        return m_usFlagsListas;
    }

    public int Serialise(ISavRW _pRW)
    {
        m_usFlagsListas = _pRW.savType(m_usFlagsListas);
        return 0;
    }
    public void CopyFrom(CEstadoListas aSrc)
    {
        m_usFlagsListas = aSrc.m_usFlagsListas;
    }
}
