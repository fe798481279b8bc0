/// <summary>
/// Holds the map decals: 2D and 3D decal arrays, the bitmap library, and, per camera, the list of
/// decals switched on, each marked with whether a destruction switched it on.
/// </summary>
public class CGestorPegotesMapa
{
    public bool m_bOk;  

        // Primero cargo la streamingatlastex. Controla todos los bitmaps. No usa nada así que no se elimina en ninguna parte.
        public CGraphicsResourceLibrary m_grlBitmaps = new(); /*/< streaming atlas con los bitmaps de todos los pegotes. */

        // Array con todos los pegotes
        public CArrayDin<CPegotesMapa2D> m_adPegotes2D = new();
        public CArrayDin<CPegotesMapa3D> m_adPegotes3D = new();

        public class TDatosPegote
        { 
            public CPegotesMapa pPegote;
            public bool bDestruccion;   /*!< No confundir. Es si el pegote se ha encendido por que se ha activado una destruccion que lo encendia */
        };

        // Array de arrays. uno por camara que indica que pegotes están encendidos en esta camara. Se utiliza para controlar los que debe eliminar manualmente por destrucciones.
        public CArrayDin<CArrayDin<TDatosPegote>> m_adadpPegotesPorCamara = new();

    public CGestorPegotesMapa()
    {
        m_bOk = false;
    }
    public void End()
    {
        if (IsOk())
        {
            m_bOk = false;

            // Elimina la informacion de cada array
            for (uint i = 0; i < m_adadpPegotesPorCamara.Size(); i++)
            {
                m_adadpPegotesPorCamara[i].End();
            }
            m_adadpPegotesPorCamara.End();

            m_grlBitmaps.End();
            m_adPegotes2D.End();
            m_adPegotes3D.End();
        }
    }
    public bool IsOk()
    {
        return m_bOk;
    }
    public uint GetNumPegotes()
    {
        return m_adPegotes2D.Size() + m_adPegotes3D.Size();
    }
    /// <summary>
    /// Decal ids are a single range: 2D decals first, then 3D. For example, with 10 2D decals, id
    /// 12 is 3D decal 2.
    /// </summary>
    public CPegotesMapa GetPegote(uint uId)
    {
        if (uId >= m_adPegotes2D.Size())
            return m_adPegotes3D[uId - m_adPegotes2D.Size()];

        return m_adPegotes2D[uId];
    }
    public CArrayDin<TDatosPegote> GetPegotesEnCamara(uint uCamara)
    {
        return m_adadpPegotesPorCamara[uCamara];
    }

    /*! Apaga el patch del pegote que se le especifica. */
    public bool Apaga(uint uId, uint uCamara)
    {
        return Apaga(Pegote(uId), uCamara);
    }
    /// <summary>
    /// Removes the entry and closes the gap by shifting later entries down one place, so the order
    /// of the remaining entries is kept. Only 2D decals are hidden on the map. A decal that is not
    /// listed still returns true.
    /// </summary>
    public bool Apaga(CPegotesMapa pPegote, uint uCamara)
    {
        bool bExito=true;
        if (IsOk())
        {
            CArrayDin<TDatosPegote> adpPegotesEncendidos = PegotesEnCamara(uCamara);
            for (uint i = 0; i < adpPegotesEncendidos.Size(); i++)
            {
                if (adpPegotesEncendidos[i].pPegote == pPegote)
                {
                    CPegotesMapa2D pPegote2D = pPegote as CPegotesMapa2D;
                    if (pPegote2D != null)
                    {
                        MapManager.Instance().SetPegotesPatchActive(pPegote2D, (int)uCamara, false);
                    }
                    // Elimina el pegote de la lista
                    while (i < adpPegotesEncendidos.Size() - 1)
                    {
                        adpPegotesEncendidos[i] = adpPegotesEncendidos[i + 1];
                        i++;
                    }
                    adpPegotesEncendidos.Del(adpPegotesEncendidos.Size() - 1);
                }
            }
        }
        else
            bExito = false;

        return bExito;
    }
    public bool Enciende(uint uId, uint uCamara, bool bDestruccion = false)
    {
        return Enciende(Pegote(uId), uCamara, bDestruccion);
    }
    /// <summary>
    /// A decal already on keeps its original destruction flag and is not switched on again.
    /// </summary>
    public bool Enciende(CPegotesMapa pPegote, uint uCamara, bool bDestruccion = false)
    {
        bool bExito = true;
        if (IsOk())
        {
            CArrayDin<TDatosPegote> adpPegotesEncendidos = PegotesEnCamara(uCamara);
            
            // Comprueba que el pegote no esté ya encendido
            for (uint i = 0; i < adpPegotesEncendidos.Size(); i++)
            {
                if (adpPegotesEncendidos[i].pPegote == pPegote)
                {
                    return true;
                }
            }

            int iId = adpPegotesEncendidos.Add(1);
            if (iId >= 0)
            {
                // Cargo el bitmap que corresponde con el pegote, para que el patch se vea en el mapa. Solo para pegotes 2D   
                CPegotesMapa2D pPegote2D = pPegote as CPegotesMapa2D;
                if (pPegote2D != null)
                {
                    MapManager.Instance().SetPegotesPatchActive(pPegote2D, (int)uCamara, true);
                    
                }
                // Encendido guardamos el pegote en la lista
                adpPegotesEncendidos[(uint)iId].pPegote = pPegote;
                adpPegotesEncendidos[(uint)iId].bDestruccion = bDestruccion;
            }
            else
                bExito = false;
        }
        else
            bExito = false;

        return bExito;
    }

    public bool LimpiaDestrucciones(uint uCamara)
    {
        bool bExito = true;
        if (IsOk())
        {
            for (uint i = 0; i < PegotesEnCamara(uCamara).Size() && bExito; i++)
            {
                if (PegotesEnCamara(uCamara)[i].bDestruccion == true)
                {
                    bExito = Apaga(PegotesEnCamara(uCamara)[i].pPegote, uCamara);   //apaga el pegote en el patch y lo borra en el array

                    // Steps back because removal shifts the next entry into index i. When i is 0,
                    // the unsigned value wraps around and the loop's i++ brings it back to 0.
                    i--;    //al eliminar el pegote retrocedemos una posicion en la lista

                }
            }
        }
        else
            bExito = false;

        return bExito;
    }
    protected CPegotesMapa Pegote(uint uId)
    {
        if (uId >= m_adPegotes2D.Size())
            return m_adPegotes3D[uId - m_adPegotes2D.Size()];

        return m_adPegotes2D[uId];
    }
    public CArrayDin<TDatosPegote> PegotesEnCamara(uint uCamara)
    {
        return m_adadpPegotesPorCamara[uCamara];
    }
}
